/*
 * Holds the main window's shared state for serial I/O, parameter files, progress flags and chip
 * register values, and keeps the parameter checkboxes in step with their inputs. Each parameter
 * handler enables or disables that parameter's input to match its checkbox. Ticking a box calls
 * check_all, which ticks Cb_All once every box in Cb_Params is ticked, while unticking a box
 * clears Cb_All. cb_all works the other way, pushing Cb_All's state to every parameter box and
 * then rerunning every handler. Button_Enable and its two wrappers switch the checkboxes and
 * action buttons as one group.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace SerialCom
{
    /// <summary>
    /// 窗口的字段、初始化及勾选框联动
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 串口
        private SerialPort ComPort = new SerialPort();
        // 串口线程写入，ComRec 线程取出，故用同步队列
        private Queue recQueue = Queue.Synchronized(new Queue());
        /// <summary>
        /// ObservableCollection raises change notifications as ports are added or removed, so UI
        /// bound to comList refreshes without its source being reset.
        /// </summary>
        private ObservableCollection<customer> comList = new ObservableCollection<customer>();
        private string[] ports;
        private Thread _ComSend;
        private SendSetting SendSet = new SendSetting();
        private DispatcherTimer ShowTimer;
        private DispatcherTimer autoSendTick = new DispatcherTimer();
        private bool Listening = false;
        private bool Sending = false;
        private bool WaitClose = false;
        private bool ComPortIsOpen = false;
        private bool BtnPowerIsOpen = false;
        private string receivedText = "";
        private string Hardware_Version = "";
        #endregion

        #region 文件
        private Microsoft.Win32.SaveFileDialog logFile = new Microsoft.Win32.SaveFileDialog();
        private string logFile_Name;
        private string logFile_path;
        private string File_Readtxt;
        private string File_Readtxt2;
        private string File_Writetxt = "";
        private string File_Writetxt2 = "";
        private string[] WriteTofile = new string[68];
        private string[] WriteTofile2 = new string[244];
        private string[] Reg_sendaddr = new string[60];
        private string[] Reg_senddata = new string[60];
        #endregion

        #region 标志位
        private bool Flag_Reg = false;
        private bool Flag_SELAngle = false;
        private bool Flag_SETview = false;
        private bool Flag_Check = false;
        private bool Flag_Burn = false;          //等待烧录结果
        private bool Flag_DatUPD = false;
        private bool Flag_MDorAU = true;
        private bool Flag_PowerOnCheck = false;
        private bool Flag_TabCon = false;
        private bool Check_as = false;
        private int Read_Count = 0;
        private bool[] Flag_ReadUpdata = new bool[15];
        private bool[] Flag_Read_OtherCheckData = new bool[3];
        private bool[] Flag_DataCheck = new bool[16];
        private bool[] PowerOnCheck = new bool[12];
        #endregion

        #region 芯片数据
        private byte Read_ChipID;
        private byte[] Read_ChipData = new byte[15];
        private byte[] Hex_GUIData = new byte[15];
        private byte[] Read_OtherCheckData = new byte[3];
        private byte[] Read_ChipData_read;
        private byte[] Read_ChipData_power;
        private byte[] Read_ChipData_poweron;
        private byte[] UI_PrintfData;
        private byte[] Dat_readback = new byte[10];
        private byte[] Dat_write = new byte[10];
        private bool[] SEND_DATA_EN = new bool[10];
        private bool[] SEND_DATA_CK = new bool[10];
        private string[] SEND_DATA_HEX = new string[10];
        // 与 Dat_write 各位对应的寄存器地址，即 CheckIntoData 中 Read_ChipData 第 3~11、14 位的地址
        private string[] SEND_ADDR_HEX = { "001B", "001C", "0025", "0030", "0031", "0032", "0033", "0034", "0041", "0011" };
        private byte Hex_DIR, Hex_ZWID, Hex_ZN, Hex_UVW, Hex_BW, Hex_HYST, Hex_PWMFQ;
        private ushort Hex_Zero, ABZ_RES, UVW_RES, ABZ1_RES, tUSER_ID, MTP_PAGE;
        private double ZERO_POS_Offset, Zero_Counts, ReCheckZero;
        private float Read_Zdeg, ReZero;
        private uint Read_ABZ, Read_UVW;
        #endregion

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ColorConverter accepts a color name or a hex string such as "#FF0000" and returns a
        /// boxed Color, hence the cast; a string it cannot parse makes it throw.
        /// </summary>
        private Color Color_ChangeString(string sColor)
        {
            return (Color)ColorConverter.ConvertFromString(sColor);
        }

        #region 勾选框
        /// <summary>
        /// Each handler of this shape reads its own checkbox: when ticked it enables the matching
        /// input and may complete the full selection, and when unticked it disables the input and
        /// clears Cb_All, since at least one parameter is now off.
        /// </summary>
        private void cb_DIR()
        {
            if (Cb_DIR.IsChecked == true)
            {
                tb_DIR.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_DIR.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        /// <summary>
        /// Ticking UVW also makes tb_UorA editable, so both inputs switch together.
        /// </summary>
        private void cb_UVW()
        {
            if (Cb_UVW.IsChecked == true)
            {
                tb_UVW.IsEnabled = true;
                tb_UorA.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_UVW.IsEnabled = false;
                tb_UorA.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        private void cb_UorA()
        {
            // Reads Cb_UVW rather than a box of its own, so tb_UorA follows the same checkbox that
            // cb_UVW uses.
            if (Cb_UVW.IsChecked == true)
            {
                tb_UorA.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_UorA.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        private void cb_Zplu()
        {
            if (Cb_Zplu.IsChecked == true)
            {
                tb_Zpulse.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_Zpulse.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        private void cb_Zedge()
        {
            if (Cb_ZEDGE.IsChecked == true)
            {
                tb_ZEDGE.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_ZEDGE.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        private void cb_Zphase()
        {
            if (Cb_ZPHASE.IsChecked == true)
            {
                tb_ZPHASE.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_ZPHASE.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        private void cb_Zdeg()
        {
            if (Cb_Zdeg.IsChecked == true)
            {
                tb_zero_po.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_zero_po.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        private void cb_Zoffset()
        {
            if (Cb_Zoffset.IsChecked == true)
            {
                tb_zero_of.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_zero_of.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        private void cb_PWM_FQ()
        {
            if (Cb_PWM_FQ.IsChecked == true)
            {
                tb_PWM_FQ.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_PWM_FQ.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        /// <summary>
        /// 参数勾选框，全选框之外
        /// </summary>
        private System.Windows.Controls.CheckBox[] Cb_Params()
        {
            // Builds a new array on each call. Its fourteen boxes appear in the same order as the
            // handler calls in cb_all, and Button_ALLisfalse lists their inputs, so a new
            // parameter needs an entry in each of the three.
            return new[] { Cb_UVW, Cb_Zdeg, Cb_Zoffset, Cb_DIR, Cb_Zplu, Cb_ZEDGE, Cb_ZPHASE, Cb_USER_ID,
                Cb_PWM_SEL, Cb_PWM_FQ, Cb_PWM_POL, Cb_BW, Cb_HYST, Cb_CALFREQ };
        }

        private void check_all()
        {
            bool all = true;
            // IsChecked is a nullable bool, so comparing with true counts an indeterminate box as
            // unticked; for example, thirteen ticked boxes and one indeterminate leave all false.
            // This method only ever sets Cb_All to true, and clearing it is left to the callers.
            foreach (var cb in Cb_Params()) all &= cb.IsChecked == true;
            if (all) Cb_All.IsChecked = true;
        }

        private void cb_all()
        {
            // Every box takes Cb_All's state before the handlers run, with indeterminate treated
            // as unticked, so each handler sees the final value. When Cb_All is ticked, each
            // handler's check_all finds all fourteen ticked and re-ticks Cb_All. When it is
            // unticked, each handler clears it again and disables its input.
            foreach (var cb in Cb_Params()) cb.IsChecked = Cb_All.IsChecked == true;
            cb_UVW(); cb_Zdeg(); cb_Zoffset(); cb_DIR(); cb_Zplu(); cb_Zedge(); cb_Zphase();
            cb_useid(); cb_PWM_SEL(); cb_PWM_FQ(); cb_PWM_POL(); cb_BW(); cb_HYST(); cb_CALFREQ();
        }

        /// <summary>
        /// Re-enables only the checkboxes and buttons; the inputs disabled by Button_ALLisfalse are
        /// not touched here, and the checkbox handlers enable them for each ticked box.
        /// </summary>
        private void Button_ALListrue()
        {
            Button_Enable(true);
        }

        private void Button_ALLisfalse()
        {
            Button_Enable(false);
            // Also disables all fifteen parameter inputs, tb_UorA included, whether or not their
            // boxes are ticked, so the ticks are kept but nothing can be edited.
            foreach (var tb in new System.Windows.Controls.Control[] { tb_UorA, tb_UVW, tb_zero_po, tb_zero_of, tb_DIR,
                tb_Zpulse, tb_ZEDGE, tb_ZPHASE, tb_USERID, tb_PWM_SEL, tb_PWM_FQ, tb_PWM_POL, tb_BW, tb_HYST, tb_CALFREQ })
                tb.IsEnabled = false;
        }

        /// <summary>
        /// Switches Cb_All, the fourteen parameter checkboxes and the five action buttons together,
        /// leaving tick states unchanged.
        /// </summary>
        private void Button_Enable(bool en)
        {
            Cb_All.IsEnabled = en;
            foreach (var cb in Cb_Params()) cb.IsEnabled = en;
            btn_write.IsEnabled = en;
            btn_Read.IsEnabled = en;
            btn_Zero_deg.IsEnabled = en;
            btn_Cal_EN.IsEnabled = en;
            btn_CAL_READ.IsEnabled = en;
        }
        #endregion
    }

    /// <summary>
    /// 串口下拉框的一项
    /// </summary>
    public class customer
    {
        public string com { get; set; }
    }

    /// <summary>
    /// 发送线程的参数
    /// </summary>
    public class SendSetting
    {
        public string SendSetData;
        public bool SendSetMode;
    }

    public static class DispatcherHelper
    {
        /// <summary>
        /// 处理完调度队列中已有的消息后返回
        /// </summary>
        public static void DoEvents()
        {
            // A nested frame keeps the dispatcher pumping inside this call. The callback queued at
            // Background priority ends the frame, and because Background runs after input, render
            // and normal-priority work, those queued items are processed first. Other event
            // handlers can therefore run before this method returns.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
