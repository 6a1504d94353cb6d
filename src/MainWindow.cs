/*
 * Talks to a serial programmer that reads, verifies and burns a chip's registers, and keeps the
 * window's register settings in text files. ComReceive runs when serial data arrives, reads the
 * waiting bytes and queues them in recQueue. ComRec drains that queue on its own thread and posts
 * each decoded chunk to the UI thread through UIAction. There the flags Flag_Reg and Flag_Burn
 * pick the handler: raw display, Receive_BurnResult, or Receive_Data with Receive_Version.
 * Receive_Data stores each register reply through CheckIntoData and, once Vo_Read_ChipData's reads
 * are all answered, either verifies written data and starts the burn or runs the power-on check.
 * Write_to_file and Recfile_read turn the checkbox and text box settings into tab-separated rows
 * and back.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO.Ports;
using System.Threading;
using Microsoft.Win32;


namespace SerialCom 
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        //------------------------------------------------------------------------------gui   -------
        #region 数据拆分逻辑判定

        private void CheckIntoData(ushort Read_Addr, byte Read_Data)
        {
            // Each chip register address maps to a fixed slot. Slots 0 to 12 of Read_ChipData are
            // the settings registers, slot 13 is REG_BASE and slot 14 is REG_USERID. The three
            // extra check registers go to Read_OtherCheckData instead. The calibration result
            // (0x113) is only written to the log. Any other address is ignored, so a stray reply
            // never sets a flag.
            switch (Read_Addr)
            {
                // REG_BASE is stored twice: as Read_ChipID, and in slot 13 with the settings
                // registers, so the completeness loops in Receive_Data also wait for it.
                case 0: //REG_BASE
                    Read_ChipID = Read_Data;
                    Read_ChipData[13] = Read_Data;                     //REG_BASE        Read_ChipID
                    Flag_ReadUpdata[13] = true;
                    break;
                case 17://REG_USERID
                    Read_ChipData[14] = Read_Data;
                    Flag_ReadUpdata[14] = true;
                    break;
                case 2://REG_OTHER0
                    Read_OtherCheckData[0] = Read_Data;
                    Flag_Read_OtherCheckData[0] = true;
                    break;
                case 8://REG_OTHER1
                    Read_OtherCheckData[1] = Read_Data;
                    Flag_Read_OtherCheckData[1] = true;
                    break;

                case 66://REG_HYST
                    Read_OtherCheckData[2] = Read_Data;
                    Flag_Read_OtherCheckData[2] = true;
                    break;
                case 3://REG_DIR
                    Read_ChipData[0] = Read_Data;
                    Flag_ReadUpdata[0] = true;
                    break;
                case 4://REG_ZDEG
                    Read_ChipData[1] = Read_Data;
                    Flag_ReadUpdata[1] = true;
                    break;
                case 5://REG_ZOFF
                    Read_ChipData[2] = Read_Data;
                    Flag_ReadUpdata[2] = true;
                    break;
                case 27://REG_ZPHASE
                    Read_ChipData[3] = Read_Data;
                    Flag_ReadUpdata[3] = true;
                    break;
                case 28://REG_ZPUlSE
                    Read_ChipData[4] = Read_Data;
                    Flag_ReadUpdata[4] = true;
                    break;
                case 37://REG_UVW
                    Read_ChipData[5] = Read_Data;
                    Flag_ReadUpdata[5] = true;
                    break;
                case 48://REG_PWPD_PWMSEL
                    Read_ChipData[6] = Read_Data;
                    Flag_ReadUpdata[6] = true;
                    break;
                case 49://REG_PWMFQ_ZEDGE
                    Read_ChipData[7] = Read_Data;
                    Flag_ReadUpdata[7] = true;
                    break;
                case 50://REG_PULSE_PWMPOL
                    Read_ChipData[8] = Read_Data;
                    Flag_ReadUpdata[8] = true;
                    break;
                case 51://REG_ADJUST
                    Read_ChipData[9] = Read_Data;
                    Flag_ReadUpdata[9] = true;
                    break;
                case 52://REG_BWFQ
                    Read_ChipData[10] = Read_Data;
                    Flag_ReadUpdata[10] = true;
                    break;
                case 65://REG_DLS_CNT
                    Read_ChipData[11] = Read_Data;
                    Flag_ReadUpdata[11] = true;
                    break;
                // REG_VZ at address 1 takes slot 12, so slot order does not follow address order;
                // Vo_Read_ChipData clears these same slot numbers before it reads.
                case 1://REG_VZ
                    Read_ChipData[12] = Read_Data;
                    Flag_ReadUpdata[12] = true;
                    break;
                // The hex field "0113" parses to 275. Only bits 7 and 6 are shown as a number:
                // data 0xC5 gives (0xC5 >> 6) & 0x03 = 3, data 0x45 gives 1. No flag is set, so
                // this reply never counts toward a complete read.
                case 275://0x113 自校准结果 [7:6]
                    GUI_RecText("自校准结果: 0x" + Read_Data.ToString("X2") + "  [7:6] = " + ((Read_Data >> 6) & 0x03) + "\n", true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 接收数据并输出到文本框
        /// </summary>
        /// <param name="recdat">十六进制数据</param>
        private void Receive_Data(String Recdat)//神坑在此
        {
            // A serial chunk can hold only part of a reply, so a marker word whose address and
            // data fields have not all come waits in receivedText for the next chunk. Any other text
            // was read already and is dropped, so an earlier reply is never parsed again.
            receivedText = (receivedText.Contains("Read") && receivedText.Split('\t', '\n').Length < 4 ? receivedText : "") + Recdat;

            // A reply is read once the line end after its data field has come.
            if (receivedText.Contains("Read") && receivedText.Split('\t', '\n').Length > 3)
            {
                // Flag_DatUPD starts true for each reply and is then ANDed with the slot flags
                // below, so a single unanswered register leaves it false until the next reply
                // resets it.
                Flag_DatUPD = true;
                // The removed prefix holds no tab or line break, so removing it does not change
                // the field count; field 0 keeps whatever text came before the first tab.
                receivedText = Regex.Replace(receivedText, "6825 SPI Read", "");                   //判断接收位
                UInt16 Receive_Addr;
                Byte Receive_Dat;
                String[] messages = receivedText.Split('\t', '\n');
                // Fields 1 and 2 are hex text. Example: "6825 SPI Read\t0011\t5A\n" becomes
                // "\t0011\t5A\n" and splits into "", "0011", "5A", "", giving address 17
                // (REG_USERID, slot 14) and data 0x5A. A field that is not hex makes Convert throw
                // FormatException, and a value above 0xFFFF or 0xFF throws OverflowException.
                Receive_Addr = Convert.ToUInt16(messages[1], 16);
                Receive_Dat = Convert.ToByte(messages[2], 16);

                CheckIntoData(Receive_Addr, Receive_Dat); //Write Data to Rere
                // Flag_Check marks the verify pass that follows a write; without it the reply
                // belongs to an angle read or to the power-on read.
                if (Flag_Check)
                {
                    Check_as = false;
                    // This pass waits only for the 15 settings slots; the three
                    // Read_OtherCheckData flags play no part in its condition.
                    for (int i = 0; i < 15; i++)
                        Flag_DatUPD &= Flag_ReadUpdata[i];

                    if (Flag_DatUPD)   // Success IN
                    {
                        // Clearing Flag_Check lets the verify finish only once; later replies fall
                        // to the angle or power-on branch below.
                        Flag_Check = false;
                        // Only a Read_Count of 2 leads to the comparison and the burn; with any
                        // other count the check ends here with nothing more done.
                        if (2 == Read_Count)// For  UPDATA SUCCESS TO SAVE IN FLASH
                        {
                            // Dat_readback takes ten values in a fixed order from slots 3 to 8,
                            // 10, 11 and 14; slot 9 (REG_ADJUST) and slots 0 to 2, 12 and 13 are
                            // not part of it.
                            Read_ChipData_read = Read_ChipData;
                            Dat_readback[0] = Read_ChipData_read[3];
                            Dat_readback[1] = Read_ChipData_read[4];
                            Dat_readback[2] = Read_ChipData_read[5];
                            Dat_readback[3] = Read_ChipData_read[6];
                            Dat_readback[4] = Read_ChipData_read[7];
                            // Only the upper four bits of REG_PULSE_PWMPOL are kept: a read of
                            // 0x3A is stored as 0x30.
                            Dat_readback[5] = (byte)(Read_ChipData_read[8] & 0xF0);
                            // Position 6 is set to 0 in both Dat_readback and Dat_write, so the
                            // two arrays hold the same value there whatever the chip returned.
                            Dat_readback[6] = 0;//PWM_EN
                            Dat_write[6] = 0;
                            Dat_readback[7] = Read_ChipData_read[10];
                            Dat_readback[8] = Read_ChipData_read[11];
                            Dat_readback[9] = Read_ChipData_read[14];

                            // A true result from Check_Program_Mcu updates the display and sends
                            // the burn commands; a false one logs the error, marks result 2 and
                            // powers the chip off.
                            if (Check_Program_Mcu())
                            {
                                UpData();
                                GUI_RecText("\n\n写入数据校验通过！\n\n芯片数据烧录...\n\n", true);
                                if (ComPort.IsOpen)
                                {
                                    try
                                    {
                                        // The two commands are sent in this order, 200 ms apart,
                                        // and only while the port is open; an exception from
                                        // either send is caught below and shown as a data error.
                                        Send("$R,P,W,0003,0003,0007#");
                                        Thread.Sleep(200);
                                        Send("$P,R,O,6816,FFFF,FFFF#");
                                        // With Flag_Burn set, ComRec hands every later chunk to
                                        // Receive_BurnResult until that method clears the flag.
                                        Flag_Burn = true;
                                        // When Receive_Data runs from ComRec's posted action,
                                        // these sleeps run on the UI thread, so the window does
                                        // not respond for them; chunks that arrive meanwhile wait
                                        // in recQueue.
                                        Thread.Sleep(500);
                                        // ComRec tests Flag_Reg before Flag_Burn, so Flag_Reg must
                                        // be false here or the burn result would only be shown as
                                        // raw text.
                                        Flag_SELAngle = false;
                                        Flag_Reg = false;
                                        Flag_SETview = false;
                                    }
                                    catch (Exception)
                                    {
                                        MessageBox.Show("数据 错误！", "错误");
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("串口未连接！", "错误");
                                }

                            }
                            else
                            {
                                // On a failed comparison the log entry comes first, then result 2
                                // and power off, and the message box last, because it blocks until
                                // it is closed.
                                Thread.Sleep(50);
                                GUI_RecText("\n\n数据写入异常！\n", true);
                                Btn_rResultChoose(2);
                                power_off();
                                MessageBox.Show("\n\n数据写入异常！\n");
                            }
                        }

                        else
                        {
                        }
                    }
                    else
                    {
                    }
                }
                else
                {
                    // An angle-only read is passed to ReadAngleOnly_Change on every reply, with no
                    // completeness check.
                    if (Flag_SELAngle)
                    {
                        ReadAngleOnly_Change();//角度读取
                    }
                    else
                    {
                        // The power-on read needs all 18 registers: the 15 settings slots and the
                        // 3 other-check registers. Of the methods here only Vo_Read_ChipData
                        // clears these flags, so once all are set each later Read reply passes
                        // this test again.
                        for (int i = 0; i < 15; i++)
                            Flag_DatUPD &= Flag_ReadUpdata[i];
                        for (int i = 0; i < 3; i++)
                            Flag_DatUPD &= Flag_Read_OtherCheckData[i];

                        if (Flag_DatUPD)//上电读取
                        {
                            UpData();
                            // UpData runs before the check. If PowerOn_CheckRegister fails, the
                            // chip is powered off before the timestamp and error are shown.
                            if (PowerOn_CheckRegister())
                            {
                                PowerOn_DatareadCheck();
                            }
                            else
                            {
                                power_off();
                                AddTime_Torectext();
                                Show_ERRInfo("芯片读取异常\n请检查芯片连接!\n\n", true);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 接收数据并输出到文本框
        /// </summary>
        /// <param name="recdat">十六进制数据</param>
        private void Receive_Version(String Recdat)//神坑在此
        {
            // The version reply is read from this chunk alone, so it adds nothing to the reply text
            // that Receive_Data keeps in receivedText.
            if (Recdat.Contains("%"))                                      //判断接收位
            {
                // Every "%" is removed, so a reply such as "%19.0%" becomes "19.0", and that text
                // is shown in Hardware.
                Hardware_Version = Regex.Replace(Recdat, "%", "");
                Hardware.Text = Hardware_Version;
                // The version is accepted when it contains "19.0" anywhere. The port is then
                // opened and marked connected; otherwise a warning is shown and the port is
                // closed.
                if (Hardware_Version.Contains("19.0"))                                      //判断接收位
                {
                    Com_OPEN();
                    COM_OpenSuccess();
                }
                else
                {
                    MessageBox.Show("编程器链接失败!\n请检查固件版本号！", "错误", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Com_Close();
                }
            }
        }


        /// <summary>
        /// 接收数据并输出到文本框
        /// </summary>
        /// <param name="recdat">十六进制数据</param>
        private void Receive_BurnResult(String Recdat)//神坑在此
        {
            // Burn chunks pile up in receivedText, so a result word that is split across two
            // chunks is still found.
            receivedText += Recdat;
            // This one-second sleep runs on the UI thread for every chunk that arrives while the
            // burn result is awaited.
            Thread.Sleep(1000);
            // Success clears Flag_Burn, so later chunks go back to Receive_Data and
            // Receive_Version. Then it marks result 1, logs the result, powers the chip off and
            // calls PrintfData.
            if (receivedText.Contains("成功"))                     //准进位     //判断接收位
            {
                Flag_Burn = false;
                Btn_rResultChoose(1);
                GUI_RecText("数据烧录成功！\n", true);
                power_off();
                PrintfData();
            }
            else if (receivedText.Contains("失败"))                   //No 准进位
            {
                // Failure also clears Flag_Burn; the chip is powered off before the blocking
                // message box is shown.
                Flag_Burn = false;
                Btn_rResultChoose(2);
                GUI_RecText("芯片烧录失败，请检查端口连接及可用烧录次数！\n", true);
                power_off();
                MessageBox.Show("芯片烧录失败，请检查端口连接及可用烧录次数！\n");
            }
            else
            {
                // Neither word has come yet. Flag_Burn stays set, so the next chunk is appended
                // and searched again. After the flag drops, Receive_Data's next call throws this
                // text away unless it holds an unfinished Read reply.
                Btn_rResultChoose(0);
            }


        }


        #endregion
        /// <summary>
        /// 接收数据委托方法，在该方法中把数据放入接收队列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComReceive(object sender, SerialDataReceivedEventArgs e)
        {
            // SetComLose sets WaitClose while it waits for the listener to stop, so chunks that
            // arrive then are dropped.
            if (WaitClose) return;//如果正在关闭串口，则直接舍弃数据

            // The 10 ms wait lets more bytes arrive, so one read takes a larger part of a reply;
            // replies can still be split over reads, and Receive_Data allows for that.
            Thread.Sleep(10);
            try
            {
                // The buffer is sized by BytesToRead at this moment; if that is zero, an empty
                // buffer is queued and decodes to an empty string.
                byte[] buffer = new byte[ComPort.BytesToRead];//serialPort1是DataReceived所属的SerialPort串行口
                ComPort.Read(buffer, 0, buffer.Length);
                recQueue.Enqueue(buffer);////把数据存入缓冲队列
            }
            catch
            {
                // This handler runs off the UI thread, so the error handling is posted through
                // UIAction. A port that is now closed is treated as a lost connection; an open one
                // gets an unknown-failure message.
                System.Action action = () =>
                {
                    if (!ComPort.IsOpen)//串口已改变为关闭状态
                        SetComLose();
                    else
                        MessageBox.Show("接收失败，原因未知！");
                };
                UIAction(action);
            }
        }


        //--------------------------接收数据返回GUI
        /// <summary>
        /// 接收线程涵数，把接收线程的执行放到一个线程，否则UI会堵塞
        /// </summary>
        private void ComRec()
        {
            // The loop never ends. It drains the queue without pausing while chunks wait and polls
            // every 50 ms when the queue is empty. Chunks are posted in the order they were
            // dequeued.
            while (true)
            {

                if (recQueue.Count > 0)
                {
                    byte[] buffer = (byte[])recQueue.Dequeue();//把队列中当前队头读取并显示，然后删除           
                    // Encoding.Default decodes the bytes, so the result words that
                    // Receive_BurnResult searches for match only if the device sends them in that
                    // encoding.
                    string recData = System.Text.Encoding.Default.GetString(buffer);  //字节数据转换为字符串 串口波特率115200
                    UIAction(() =>
                    {
                        // The flags are read on the UI thread, where the actions set them: a
                        // register-tab reply is shown as it came, an awaited burn result goes to
                        // Receive_BurnResult alone, and any other chunk is offered to both parsers.
                        if (Flag_Reg)
                            recTBox.AppendText(recData);
                        else if (Flag_Burn)
                            Receive_BurnResult(recData);
                        else
                        {
                            Receive_Data(recData);
                            Receive_Version(recData);
                        }
                    });
                }
                else
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// 接收线程中执行的方法，该方法执行的内容需要到主UI线程中操作，也即放进UI线程队列中处理
        /// </summary>
        /// <param name="action"></param>
        /// 
        //-------------------执行操作主UI线程
        private void UIAction(Action action)
        {
            // The dispatcher context is set on the calling thread each time, so Post reaches the
            // WPF UI thread even from ComRec's worker thread. Post returns at once; the action
            // runs later on the UI thread, and actions posted one after another run in that order.
            System.Threading.SynchronizationContext.SetSynchronizationContext(
               new System.Windows.Threading.DispatcherSynchronizationContext(System.Windows.Application.Current.Dispatcher));
            System.Threading.SynchronizationContext.Current.Post(o => action(), null);
        }

        /// <summary>
        /// 设置串口关闭时的GUI样式
        /// </summary>
        /// 
        private void SetAfterClose()
        {
            // Resets the connect button, its image and the port box colours to the disconnected
            // look.
            openBtn.Content = "连接编程器";
            openBtn.Foreground = new SolidColorBrush(Colors.White);
            OpenImage.Source = new BitmapImage(new Uri("image\\Off.png", UriKind.Relative));
            AvailableComCbobox.Background = new SolidColorBrush(Colors.Transparent);
            AvailableComCbobox.Foreground = new SolidColorBrush(Color_ChangeString("#FFFFFFFF"));
            // ComPortIsOpen false and disabled buttons stop any further chip commands from the
            // window; the port box is enabled again so another port can be chosen.
            ComPortIsOpen = false;
            Button_ALLisfalse();
            btn_Power.IsEnabled = false;
            AvailableComCbobox.IsEnabled = true;
            GUI_RecText("\n", false);
            AddTime_Torectext();
            GUI_RecText("编程器已断开！\n", true);
        }

        /// <summary>
        /// 串口意外断开
        /// </summary>
        /// 
        private void SetComLose()
        {
            // The order matters: sending is stopped first, then WaitClose makes ComReceive drop
            // new data, and only after the listener stops are the port list and window reset.
            autoSendTick.Stop();
            WaitClose = true;
            while (Listening)//请求停止监听
            {
                // DoEvents keeps the UI thread working through queued actions during the wait; the
                // loop has no time limit and ends only when Listening turns false.
                DispatcherHelper.DoEvents();
            }
            WaitClose = false;
            GetPort();
            SetAfterClose();
        }

        /// <summary>
        /// The port list is rebuilt each time the box is pressed, so ports plugged in after
        /// start-up appear.
        /// </summary>
        private void AvailableComCbobox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            GetPort();
        }

        private void GetPort()
        {
            // comList is rebuilt from the port names the system reports, one customer entry per
            // name, with com used both as the shown text and as the selected value.
            comList.Clear();
            AvailableComCbobox.DisplayMemberPath = "com1";
            ports = SerialPort.GetPortNames();
            // With no ports, comList stays empty and the ItemsSource and member paths are not set
            // again.
            if (ports.Length > 0)
            {
                for (int i = 0; i < ports.Length; i++)
                {
                    comList.Add(new customer { com = ports[i] });
                }

                AvailableComCbobox.ItemsSource = comList;
                AvailableComCbobox.DisplayMemberPath = "com";
                AvailableComCbobox.SelectedValuePath = "com";

            }
        }

        //--------------------------文件读写
        private void recClearBtn_Click(object sender, RoutedEventArgs e)
        {
            recTBox.Clear();
        }

        //-------------------状态栏
        private void Write_to_file()
        {
            // data holds each checkbox's IsChecked as text ("True", "False", or "" when it is
            // null), and Mode holds the matching text box content, both in row order 0 to 15.
            string[] data = new string[16] ;
            string[] Mode = new string[16] ;

            data[0] = Convert.ToString(Cb_All.IsChecked);
            data[1] = Convert.ToString(Cb_UVW.IsChecked);
            data[2] = Convert.ToString(Cb_UVW.IsChecked);
            data[3] = Convert.ToString(Cb_Zdeg.IsChecked);
            data[4] = Convert.ToString(Cb_Zoffset.IsChecked);
            data[5] = Convert.ToString(Cb_DIR.IsChecked);
            data[6] = Convert.ToString(Cb_Zplu.IsChecked);
            data[7] = Convert.ToString(Cb_ZEDGE.IsChecked);
            data[8] = Convert.ToString(Cb_ZPHASE.IsChecked);
            data[9] = Convert.ToString(Cb_USER_ID.IsChecked);
            data[10] = Convert.ToString(Cb_PWM_SEL.IsChecked);
            data[11] = Convert.ToString(Cb_PWM_FQ.IsChecked);
            data[12] = Convert.ToString(Cb_PWM_POL.IsChecked);
            data[13] = Convert.ToString(Cb_BW.IsChecked);
            data[14] = Convert.ToString(Cb_HYST.IsChecked);
            data[15] = Convert.ToString(Cb_CALFREQ.IsChecked);

            Mode[0] = tb_UVW.Text;
            Mode[1] = tb_UorA.Text;
            Mode[2] = tb_UVW.Text;
            Mode[3] = tb_zero_po.Text;
            Mode[4] = tb_zero_of.Text;
            Mode[5] = tb_DIR.Text;
            Mode[6] = tb_Zpulse.Text;
            Mode[7] = tb_ZEDGE.Text;
            Mode[8] = tb_ZPHASE.Text;
            Mode[9] = tb_USERID.Text;
            Mode[10] = tb_PWM_SEL.Text;
            Mode[11] = tb_PWM_FQ.Text;
            Mode[12] = tb_PWM_POL.Text;
            Mode[13] = tb_BW.Text;
            Mode[14] = tb_HYST.Text;
            Mode[15] = tb_CALFREQ.Text;

            // The text is a header row "Status\tData" followed by 16 rows of status, tab, value,
            // each ending in CRLF.
            File_Writetxt = "";
            WriteTofile[0] = "Status";
            WriteTofile[1] = "\t"; // \t   \r\n
            WriteTofile[2] = "Data";
            WriteTofile[3] = "\r\n";

            // Row i fills WriteTofile[4i] to [4i+3]: i = 1 uses 4 to 7, i = 16 uses 64 to 67, so
            // WriteTofile needs at least 68 entries.
            for (int i = 1; i < 17; i++)
            {
                WriteTofile[4 * i] = data[i - 1];
                WriteTofile[1 + 4 * i] = "\t"; // \t   \r\n
                WriteTofile[2 + 4 * i] = Mode[i - 1];
                WriteTofile[3 + 4 * i] = "\r\n";
            }
            // Every entry of WriteTofile is added in index order to make File_Writetxt, which both
            // save methods write.
            foreach (string item in WriteTofile) { File_Writetxt += item; }

        }

        private void Recfile_read(string fileText)
        {
            string[] data = new string[16];
            string[] Mode = new string[16];
            // A text of 0 or 1 characters is reported as an empty file and changes nothing.
            if (fileText.Length > 1)
            {
                // CRLF is turned into LF so each row splits on tab and LF alone. A saved value
                // that holds a tab or line break shifts every later field.
                fileText = Regex.Replace(fileText, "\r\n", "\n");
                String[] messages = fileText.Split('\t', '\n');
                // "Status" and "Data" take fields 0 and 1, so row k sits at fields 2+2k and 3+2k
                // (row 0 at 2 and 3, row 15 at 32 and 33). The text therefore needs at least 34
                // fields, and anything after field 33 is ignored. A text with fewer fields, or with
                // a status that is not True or False, is refused before any control changes.
                if (messages.Length < 34 || Enumerable.Range(1, 16).Any(k => !bool.TryParse(messages[2 * k], out _)))
                {
                    MessageBox.Show("文件内容格式有误，无法读取！");
                    return;
                }
                data[0] = messages[2];
                Mode[0] = messages[3];
                data[1] = messages[4];
                Mode[1] = messages[5];
                data[2] = messages[6];
                Mode[2] = messages[7];
                data[3] = messages[8];
                Mode[3] = messages[9];
                data[4] = messages[10];
                Mode[4] = messages[11];
                data[5] = messages[12];
                Mode[5] = messages[13];
                data[6] = messages[14];
                Mode[6] = messages[15];
                data[7] = messages[16];
                Mode[7] = messages[17];
                data[8] = messages[18];
                Mode[8] = messages[19];
                data[9] = messages[20];
                Mode[9] = messages[21];
                data[10] = messages[22];
                Mode[10] = messages[23];
                data[11] = messages[24];
                Mode[11] = messages[25];
                data[12] = messages[26];
                Mode[12] = messages[27];
                data[13] = messages[28];
                Mode[13] = messages[29];
                data[14] = messages[30];
                Mode[14] = messages[31];
                data[15] = messages[32];
                Mode[15] = messages[33];


                // Convert.ToBoolean cannot fail here: the check above already parsed each of these
                // statuses with the same rules.
                Cb_All.IsChecked = Convert.ToBoolean(data[0]);
                Cb_UVW.IsChecked = Convert.ToBoolean(data[1]);
                Cb_UVW.IsChecked = Convert.ToBoolean(data[2]);
                Cb_Zdeg.IsChecked = Convert.ToBoolean(data[3]);
                Cb_Zoffset.IsChecked = Convert.ToBoolean(data[4]);
                Cb_DIR.IsChecked = Convert.ToBoolean(data[5]);
                Cb_Zplu.IsChecked = Convert.ToBoolean(data[6]);
                Cb_ZEDGE.IsChecked = Convert.ToBoolean(data[7]);
                Cb_ZPHASE.IsChecked = Convert.ToBoolean(data[8]);
                Cb_USER_ID.IsChecked = Convert.ToBoolean(data[9]);
                Cb_PWM_SEL.IsChecked = Convert.ToBoolean(data[10]);
                Cb_PWM_FQ.IsChecked = Convert.ToBoolean(data[11]);
                Cb_PWM_POL.IsChecked = Convert.ToBoolean(data[12]);
                Cb_BW.IsChecked = Convert.ToBoolean(data[13]);
                Cb_HYST.IsChecked = Convert.ToBoolean(data[14]);
                Cb_CALFREQ.IsChecked = Convert.ToBoolean(data[15]);

                tb_UVW.Text = Mode[0];
                tb_UorA.Text = Mode[1];
                tb_UVW.Text = Mode[2];
                tb_zero_po.Text = Mode[3];
                tb_zero_of.Text = Mode[4];
                tb_DIR.Text = Mode[5];
                tb_Zpulse.Text = Mode[6];
                tb_ZEDGE.Text = Mode[7];
                tb_ZPHASE.Text = Mode[8];
                tb_USERID.Text = Mode[9];
                tb_PWM_SEL.Text = Mode[10];
                tb_PWM_FQ.Text = Mode[11];
                tb_PWM_POL.Text = Mode[12];
                tb_BW.Text = Mode[13];
                tb_HYST.Text = Mode[14];
                tb_CALFREQ.Text = Mode[15];

                // After all values are set, check_all and the cb_ methods run, so the window
                // follows the loaded settings.
                check_all();

                cb_UorA();
                cb_UorA();
                cb_UVW();
                cb_Zplu();
                cb_Zedge();
                cb_Zphase();
                cb_CALFREQ();
                cb_Zoffset();
                cb_DIR();
                cb_PWM_FQ();
                cb_PWM_POL();
                cb_PWM_SEL();
                cb_HYST();
                cb_BW();
                cb_useid();
                cb_Zdeg();

                //------------------增加可烧录有效位的说明
                Button_ALLisfalse();
                Btn_rResultChoose(0);
                //--------------------------------------
                if (Flag_MDorAU)
                {
                    if (ComPort.IsOpen)
                    {
                        btn_write.IsEnabled = true;
                    }
                }
                else
                {
                    if (BtnPowerIsOpen)
                    {
                        Button_ALListrue();
                        cb_DIR();
                        cb_UVW();
                        cb_Zplu();
                        cb_Zedge();
                        cb_Zphase();
                        cb_Zdeg();
                        cb_Zoffset();
                        cb_PWM_FQ();
                        cb_PWM_POL();
                        cb_PWM_SEL();
                        cb_HYST();
                        cb_BW();
                        cb_useid();
                        cb_CALFREQ();
                    }
                }
            }
            else
            {
                MessageBox.Show("TXT文件为空，读取失败！");

            }

        }

        //文件打开状态栏
        private void FileOpen(object sender, ExecutedRoutedEventArgs e)
        {
            // Only .txt files are offered; a cancelled dialog does nothing.
            var openFile = new OpenFileDialog();
            openFile.Filter = "TXT文本|*.txt";
            if (openFile.ShowDialog() == true)
            {
                try
                {
                    // If the file cannot be read, the method returns before Recfile_read, so the
                    // window keeps its current settings.
                    File_Readtxt = System.IO.File.ReadAllText(openFile.FileName);
                }
                catch (Exception)
                {
                    MessageBox.Show("文件读取失败！", "错误");
                    return;
                }
                Recfile_read(File_Readtxt);
            }
        }

        //文件保存状态栏
        private void FileSave(object sender, RoutedEventArgs e)
        {
            // The dialog is modal; its mode field chooses between a new file and appending to an
            // existing one.
            SerialComWindow.SaveModWindow infoWindow = new SerialComWindow.SaveModWindow();
            infoWindow.Owner = this;
            infoWindow.ShowDialog();
            // Any mode other than "new" or "old", such as a dialog closed without a choice, saves
            // nothing.
            if (infoWindow.mode == "new")
            {
                SaveNew();
            }
            else if (infoWindow.mode == "old")
            {
                SaveOld();
            }
            else
            { }
        }

        private void SaveNew_Click(object sender, RoutedEventArgs e)
        {
            SaveNew();
        }
        private void SaveOld_Click(object sender, RoutedEventArgs e)
        {
            SaveOld();
        }

        private void SaveNew()
        {
            // Write_to_file fills File_Writetxt from the current window before any file dialog
            // opens.
            Write_to_file();
            if (File_Writetxt.Length <= 27)
            {
                MessageBox.Show("数据为空，无法保存！");
            }
            else
            {
                var saveFile = new SaveFileDialog();    //C#的方式
                saveFile.Filter = "TXT文本|*.txt";
                if (saveFile.ShowDialog() == true)
                {
                    try
                    {
                        // WriteAllText replaces the chosen file, then a separator line with the
                        // current time is appended. Recfile_read reads only the first 34 fields,
                        // so that line is ignored when the file is loaded.
                        System.IO.File.WriteAllText(saveFile.FileName, File_Writetxt);
                        System.IO.File.AppendAllText(saveFile.FileName, "\r\n------" + DateTime.Now.ToString() + "\r\n");
                        MessageBox.Show("保存成功！");
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("文件保存失败！", "错误");
                    }
                }
            }
        }

        private void SaveOld()
        {
            Write_to_file();
            if (File_Writetxt.Length <= 27)
            {
                MessageBox.Show("The data is empty，cannot be saved!");
            }
            else
            {
                // OpenFileDialog picks an existing file to append to. The appended block repeats
                // the header and has no time line, and loading such a file reads only its first
                // block.
                var saveFile = new OpenFileDialog();    //C#的方式
                saveFile.Filter = "TXT文本|*.txt";
                if (saveFile.ShowDialog() == true)
                {
                    // The length of the text to be appended is written to the log before the
                    // append.
                    GUI_RecText(File_Writetxt.Length.ToString(), false);
                    try
                    {
                        System.IO.File.AppendAllText(saveFile.FileName, File_Writetxt);
                        MessageBox.Show("Added successful！");
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("File save failed!", "Error");
                    }
                }
            }
        }

        private void info_click(object sender, RoutedEventArgs e)
        {
            if (ComPort.IsOpen)
            {
                try
                {
                }
                catch (Exception)
                {
                    MessageBox.Show("数据异常！", "错误");
                }
            }
            else
            {
                // With no open port, the error box comes first and the info dialog opens after it
                // is closed.
                InfoWindow infoWindow = new InfoWindow();
                infoWindow.Owner = this;
                MessageBox.Show("串口未连接！", "错误");
                infoWindow.ShowDialog();
            }
        }

        #region  Power

        private void Vo_Read_ChipData()
        {
            if (ComPort.IsOpen)
            {
                try
                {
                    // Each read sends a command, waits 60 ms, and clears the flag that
                    // CheckIntoData sets when that reply is parsed. The command's address field is
                    // hex and matches CheckIntoData's decimal cases: 0042 is 66 (REG_HYST), 0011
                    // is 17 (REG_USERID), 001B is 27 (REG_ZPHASE). The 18 reads sleep about 1.08 s
                    // in all.
                    Send("$C,S,R,6816,0002,FFFF#");   //REG_OTHER0
                    Thread.Sleep(60);
                    Flag_Read_OtherCheckData[0] = false;

                    Send("$C,S,R,6816,0008,FFFF#");   //REG_OTHER1
                    Thread.Sleep(60);
                    Flag_Read_OtherCheckData[1] = false;

                    Send("$C,S,R,6816,0042,FFFF#");   //REG_HYST
                    Thread.Sleep(60);
                    Flag_Read_OtherCheckData[2] = false;

                    Send("$C,S,R,6816,0000,FFFF#");   //REG_BASE
                    Thread.Sleep(60);
                    Flag_ReadUpdata[13] = false;

                    Send("$C,S,R,6816,0003,FFFF#");   //REG_DIR
                    Thread.Sleep(60);
                    Flag_ReadUpdata[0] = false;

                    Send("$C,S,R,6816,0004,FFFF#");   //REG_ZDEG
                    Thread.Sleep(60);
                    Flag_ReadUpdata[1] = false;

                    Send("$C,S,R,6816,0005,FFFF#");   //REG_ZOFF
                    Thread.Sleep(60);
                    Flag_ReadUpdata[2] = false;

                    Send("$C,S,R,6816,0011,FFFF#");   //REG_USERID
                    Thread.Sleep(60);
                    Flag_ReadUpdata[14] = false;

                    Send("$C,S,R,6816,001B,FFFF#");   //REG_ZPHASE
                    Thread.Sleep(60);
                    Flag_ReadUpdata[3] = false;

                    Send("$C,S,R,6816,001C,FFFF#");   //REG_ZPUlSE
                    Thread.Sleep(60);
                    Flag_ReadUpdata[4] = false;

                    Send("$C,S,R,6816,0025,FFFF#");   //REG_UVW
                    Thread.Sleep(60);
                    Flag_ReadUpdata[5] = false;

                    Send("$C,S,R,6816,0030,FFFF#");   //REG_PWPD_PWMSEL
                    Thread.Sleep(60);
                    Flag_ReadUpdata[6] = false;

                    Send("$C,S,R,6816,0031,FFFF#");   //REG_PWMFQ_ZEDGE
                    Thread.Sleep(60);
                    Flag_ReadUpdata[7] = false;

                    Send("$C,S,R,6816,0032,FFFF#");   //REG_PULSE_PWMPOL
                    Thread.Sleep(60);
                    Flag_ReadUpdata[8] = false;

                    Send("$C,S,R,6816,0033,FFFF#");   //REG_ADJUST
                    Thread.Sleep(60);
                    Flag_ReadUpdata[9] = false;

                    Send("$C,S,R,6816,0034,FFFF#");   //REG_BWFQ
                    Thread.Sleep(60);
                    Flag_ReadUpdata[10] = false;

                    Send("$C,S,R,6816,0041,FFFF#");   //REG_DLS_CNT
                    Thread.Sleep(60);
                    Flag_ReadUpdata[11] = false;

                    Send("$C,S,R,6816,0001,FFFF#");   //REG_VZ
                    Thread.Sleep(60);
                    Flag_ReadUpdata[12] = false;
                }
                catch (Exception)
                {
                    // An exception from any send stops the sequence; flags for registers not
                    // reached keep their earlier values.
                    MessageBox.Show("数据发送异常！", "错误");
                }
            }
        }


        //--------GUI
        private void power_on_CHIPONLY()
        {
            // Needs an open port; otherwise only the error box is shown.
            if (ComPort.IsOpen)
            {
                try
                {
                    GUI_RecText("\n", true);
                    AddTime_Torectext();
                    GUI_RecText("芯片电源上电！\n", true);
                    Thread.Sleep(100);
                    // After the power command it waits 300 ms. Clearing the three view flags then
                    // makes ComRec pass replies to Receive_Data and Receive_Version.
                    Send("$R,P,W,0003,0001,0003#");   //REG_PWD
                    Thread.Sleep(300);
                    Flag_SELAngle = false;
                    Flag_Reg = false;
                    Flag_SETview = false;
                    //-------------------增加可烧录有效位的说明
                    Button_ALListrue();
                    // The cb_ methods run after Button_ALListrue, so each can adjust its own
                    // controls after all are enabled.
                    cb_DIR();
                    cb_UVW();
                    cb_Zplu();
                    cb_Zedge();
                    cb_Zphase();
                    cb_Zdeg();
                    cb_Zoffset();
                    cb_PWM_FQ();
                    cb_PWM_POL();
                    cb_PWM_SEL();
                    cb_HYST();
                    cb_BW();
                    cb_useid();
                    cb_CALFREQ();
                    //--------------------------------------
                    BtnPowerIsOpen = true;
                    //------------------增加可烧录有效位的说明
                    Color color = (Color)ColorConverter.ConvertFromString("#FFFF5858");
                    // BtnPowerIsOpen, set just above, is what Recfile_read checks before it
                    // enables the buttons again.
                    LabPower.Content = "电源 开";
                    LabPower.Foreground = new SolidColorBrush(color);
                    ImageBrush MyImageBrush = new ImageBrush();
                    //给imagesource赋值：位置不一样会有问题  Relative 相对位置错误
                    MyImageBrush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/image/powon2.png", UriKind.Absolute));
                    btn_Power.Background = MyImageBrush;
                    //--------------------------------------
                }
                catch (Exception)
                {
                    MessageBox.Show("数据发送异常！", "错误");
                }
            }
            else
            {
                MessageBox.Show("串口未连接！", "错误");
            }
        }
        //--------GUI
        private void power_off_CHIPONLY()
        {
            if (ComPort.IsOpen)
            {
                try
                {
                    Thread.Sleep(100);
                    // The two writes go in this order, 200 ms apart, the same as in power_off.
                    Send("$R,P,W,0003,0003,0000#");   //REG_PWD
                    Thread.Sleep(200);
                    Send("$R,P,W,0003,0001,0000#");   //REG_PWD
                    //--------------------------------------------------------
                    Button_ALLisfalse();
                    //--------------------------------------------------------
                    GUI_RecText("\n", true);
                    AddTime_Torectext();
                    GUI_RecText("芯片电源断电！\n", true);
                    // With BtnPowerIsOpen false, Recfile_read leaves the buttons disabled;
                    // clearing Flag_Reg ends raw display, so replies reach the parsers again.
                    BtnPowerIsOpen = false;
                    Flag_Reg = false;
                    //--------------------------------------------------------
                    Color color = (Color)ColorConverter.ConvertFromString("#FF7F7F7F");
                    LabPower.Content = "电源 关";
                    LabPower.Foreground = new SolidColorBrush(color);
                    ImageBrush MyImageBrush = new ImageBrush();
                    MyImageBrush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/image/powof2.png", UriKind.Absolute));
                    btn_Power.Background = MyImageBrush;
                }
                catch (Exception)
                {
                    MessageBox.Show("数据 错误！", "错误");
                }
            }
            else
            {
                MessageBox.Show("串口未连接！", "错误");
            }
        }
        //--------GUI
        private void power_off()
        {
            // Called after a failed verify, a burn result or a failed power-on check. Unlike
            // power_off_CHIPONLY it logs no timestamp and, in Flag_MDorAU mode, enables btn_write
            // again.
            if (ComPort.IsOpen)
            {
                try
                {
                    Thread.Sleep(100);
                    Send("$R,P,W,0003,0003,0000#");
                    Thread.Sleep(200);
                    Send("$R,P,W,0003,0001,0000#");
                    //--------------------------------------------------------
                    Button_ALLisfalse();                       //--------------增加可烧录有效位的说明
                    //--------------------------------------------------------
                    GUI_RecText("\n", true);
                    GUI_RecText("芯片电源断电！\n", true);
                    if (Flag_MDorAU)
                    {
                        // In Flag_MDorAU mode the write button stays usable after power off, just
                        // as Recfile_read leaves it when the port is open.
                        btn_write.IsEnabled = true;
                    }
                    BtnPowerIsOpen = false;
                    Flag_Reg = false;
                    //--------------------------------------------------------
                    Color color = (Color)ColorConverter.ConvertFromString("#FF7F7F7F");
                    LabPower.Content = "电源 关";
                    LabPower.Foreground = new SolidColorBrush(color);
                    ImageBrush MyImageBrush = new ImageBrush();
                    MyImageBrush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/image/powof2.png", UriKind.Absolute));
                    btn_Power.Background = MyImageBrush;
                }
                catch (Exception)
                {
                    MessageBox.Show("数据 错误！", "错误");
                }
            }
            else
            {
                MessageBox.Show("串口未连接！", "错误");
            }

            //----------------------------------------------------
        }


        #endregion

    }
}
