using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SerialCom
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Same pattern as the other parameter handlers: unticking always clears Cb_All.
        /// </summary>
        private void cb_PWM_POL()
        {

            if (Cb_PWM_POL.IsChecked == true)
            {
                tb_PWM_POL.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_PWM_POL.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        private void cb_PWM_SEL()
        {

            if (Cb_PWM_SEL.IsChecked == true)
            {
                tb_PWM_SEL.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_PWM_SEL.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }
        private void cb_HYST()
        {

            if (Cb_HYST.IsChecked == true)
            {
                tb_HYST.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_HYST.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }
        private void cb_CALFREQ()
        {

            if (Cb_CALFREQ.IsChecked == true)
            {
                tb_CALFREQ.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_CALFREQ.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }
        private void cb_BW()
        {

            if (Cb_BW.IsChecked == true)
            {
                tb_BW.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_BW.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }
        private void cb_useid()
        {

            if (Cb_USER_ID.IsChecked == true)
            {
                tb_USERID.IsEnabled = true;
                check_all();
            }
            else
            {
                tb_USERID.IsEnabled = false;
                Cb_All.IsChecked = false;
            }
        }

        /// <summary>
        /// Item texts must equal the strings the ReadData_ methods assign to SelectedValue; with no
        /// SelectedValuePath the combo matches by item equality, so a differing text selects no
        /// matching item. Called once at load, because a second call would add every item again.
        /// </summary>
        private void ITEMS_init()
        {
            tb_Zpulse.Items.Add("1 LSB");
            tb_Zpulse.Items.Add("2 LSB");
            tb_Zpulse.Items.Add("4 LSB");
            tb_Zpulse.Items.Add("8 LSB");
            tb_Zpulse.Items.Add("12 LSB");
            tb_Zpulse.Items.Add("16 LSB");
            tb_Zpulse.Items.Add("180°");
            tb_Zpulse.SelectedValue = "1 LSB";

            tb_DIR.Items.Add("逆时针");
            tb_DIR.Items.Add("顺时针");
            tb_DIR.SelectedValue = "逆时针";

            tb_ZEDGE.Items.Add("Z的上升沿对齐0°");
            tb_ZEDGE.Items.Add("Z的下降沿对齐0°");
            tb_ZEDGE.SelectedValue = "Z的上升沿对齐0°";

            tb_ZPHASE.Items.Add("A上升沿");
            tb_ZPHASE.Items.Add("A下降沿");
            tb_ZPHASE.Items.Add("B上升沿");
            tb_ZPHASE.Items.Add("B下降沿");
            tb_ZPHASE.SelectedValue = "A上升沿";


            tb_UorA.Items.Add("AB(1~1024)");
            tb_UorA.Items.Add("UVW 极对数(1~16)");
            tb_UorA.SelectedValue = "AB(1~1024)";

            tb_PWM_SEL.Items.Add("校准角度值");
            tb_PWM_SEL.Items.Add("原始角度值");
            tb_PWM_SEL.Items.Add("速度值");
            tb_PWM_SEL.Items.Add("磁场值");
            tb_PWM_SEL.Items.Add("abc_x值");
            tb_PWM_SEL.Items.Add("abc_y值");
            tb_PWM_SEL.Items.Add("NLC角度值");
            tb_PWM_SEL.Items.Add("intpol_pos");
            tb_PWM_SEL.SelectedValue = "校准角度值";



            // List order matches codes 0 to 6 as decoded in ReadData_HYST.
            tb_HYST.Items.Add("1 LSB");
            tb_HYST.Items.Add("2 LSB");
            tb_HYST.Items.Add("4 LSB");
            tb_HYST.Items.Add("8 LSB");
            tb_HYST.Items.Add("0 LSB");
            tb_HYST.Items.Add("0.25 LSB");
            tb_HYST.Items.Add("0.5 LSB");
            tb_HYST.SelectedValue = "1 LSB";

            // Each interval includes its lower bound and excludes its upper one.
            tb_CALFREQ.Items.Add("[3200, 6400)");
            tb_CALFREQ.Items.Add("[1600, 3200)");
            tb_CALFREQ.Items.Add("[800, 1600)");
            tb_CALFREQ.Items.Add("[400, 800)");
            tb_CALFREQ.Items.Add("[200, 400)");
            tb_CALFREQ.Items.Add("[100, 200)");
            tb_CALFREQ.Items.Add("[50, 100)");
            tb_CALFREQ.Items.Add("[25, 50)");
            tb_CALFREQ.SelectedValue = "[3200, 6400)";

            tb_BW.Items.Add("默认值");
            tb_BW.Items.Add("中等值");
            tb_BW.Items.Add("快速值");
            tb_BW.SelectedValue = "默认值";

            tb_PWM_FQ.Items.Add("1000Hz");
            tb_PWM_FQ.Items.Add("500Hz");
            tb_PWM_FQ.SelectedValue = "1000Hz";

            tb_PWM_POL.Items.Add("高电平有效");
            tb_PWM_POL.Items.Add("低电平有效");
            tb_PWM_POL.SelectedValue = "高电平有效";
        }

        private void ShowTime()
        {
            // Refreshed every second by ShowTimer.
            Lbtime_show.Content = DateTime.Now.ToString("yyyy/MM/dd  HH:mm:ss");
        }

        private void AddTime_Torectext()
        {
            GUI_RecText(DateTime.Now.ToString("--HH:mm:ss--\n"), true);
       
        }

        public void ShowCurTimer(object sender, EventArgs e)
        {
            ShowTime();
        }


        /// <summary>
        /// 0 resets to the neutral look, 1 shows success and 2 shows failure; any other value
        /// leaves the button unchanged.
        /// </summary>
        private void Btn_rResultChoose(byte rChoose)
        {
            switch (rChoose)
            {
                case 0://X默认
                    btn_rResult.Background = new SolidColorBrush(Color.FromArgb(0xff, 0xe6, 0xe6, 0xe6));// #FFE6E6E6 正常
                    btn_rResult.Content = "";
                    break;
                case 1:
                    btn_rResult.Background = new SolidColorBrush(Color.FromArgb(0xff, 0x64, 0xff, 0x64));//#FF64 FF64 成功
                    btn_rResult.Content = "成功";
                    break;
                case 2:
                    btn_rResult.Background = new SolidColorBrush(Color.FromArgb(0xff, 0xff, 0x58, 0x58));//#FF FF5858  异常
                    btn_rResult.Content = "失败";
                    break;
                default:
                    break;
            }
        }
  
        /// <summary>exe启动数据初始化设置
        /// 
        /// 
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //===============文件创建/隐藏/文件初始化==============
            logFile_Name = "MT6816CT_" + DateTime.Now.ToString("yyyyMMddHHmmss_") + "log.txt";
            //获取当前exe主程序启动目录
            logFile_path = Environment.CurrentDirectory;             
            //初始设置保存文件对话框显示的初始目录  
            logFile.InitialDirectory = logFile_path;
            //默认的文件名  
            logFile.FileName = logFile_Name;
            //保存文件的类型  
            logFile.Filter = "TXT文本|*.txt";
            //记忆上次打开文件对话框的目录  
            logFile.RestoreDirectory = true;       

            //当前exe主程序启动目录创建隐藏的日志目录
            logFile_path = Path.Combine(logFile_path, "PB009log");//合并目录
            // The log folder sits under the current working directory.
            DirectoryInfo dir = new DirectoryInfo(logFile_path);
            if (!dir.Exists)
                dir.Create();             
            Directory.CreateDirectory(logFile_path);//创建隐藏目录  
            // This FileInfo only sets the hidden attribute on the folder path.
            FileInfo dfileInfo = new FileInfo(logFile_path);
            dfileInfo.Attributes = FileAttributes.Hidden;

            //在隐藏的目录下建立默认的日志文件，文件名logFile_Name
            logFile.FileName = Path.Combine(logFile_path, logFile_Name);
            // This FileInfo refers to the path, so the attribute set at the end applies to the
            // recreated file.
            FileInfo fileInfo = new FileInfo(logFile.FileName);            
            if (File.Exists(logFile.FileName))
            {
                //解除隐藏属性
                fileInfo.Attributes = FileAttributes.Normal;
                //移除只读属性
                fileInfo.IsReadOnly = false;
                //删除文件内容
                System.IO.File.Delete(logFile.FileName);
            } 
            //文件不存在创建并关闭占用
            File.Create(logFile.FileName).Dispose();                              
            // Each log starts with a header line carrying the date down to the minute.
            File.AppendAllText(logFile.FileName, DateTime.Now.ToString("---yyyy/MM/dd/HH/mm---\n"));   
            //设置隐藏属性（不设只读，日志要继续追加）
            fileInfo.Attributes = FileAttributes.Hidden;
            //=============================                     

            //=========获取***有效串口并显示====================
            ports = System.IO.Ports.SerialPort.GetPortNames();
            // With no ports the combo stays unbound, and Button_Open later reports the null
            // selection.
            if (ports.Length > 0) //获取端口                                                                 
            {
                for (int i = 0; i < ports.Length; i++)//判断端口可用，串口队列显示可用端口
                {
                    comList.Add(new customer() { com = ports[i] }); //添加队列元素
                }

                //==================窗口/状态初始化============================
                AvailableComCbobox.ItemsSource = this.comList;
                AvailableComCbobox.DisplayMemberPath = "com";//DisplayMemberPath:指定要进行数据绑定的属性名称
                AvailableComCbobox.SelectedValuePath = "com";//SelectedValuePath:指定要在列表中选择的项时成为所选项的SelectedValue属性的属性名称
                // The first port found is preselected.
                AvailableComCbobox.SelectedValue = ports[0];
                //=============================
            }
            else//无有效串口
            {
                MessageBox.Show("无可用端口");
            }
            //==================窗口/状态初始化============================
            Register.Visibility = Visibility.Hidden;

            this.Dispatcher.BeginInvoke(new Action(() =>  TabCon_6825.SelectedIndex = 0)); // 0:回调之后置0 让TAB页面停留在APP界面

            Flag_TabCon = false;
            //==================================================

            //================时间显示============================

            ShowTimer = new DispatcherTimer();
            ShowTimer.Tick += new EventHandler(ShowCurTimer);
            // One-second tick for the clock label.
            ShowTimer.Interval = new TimeSpan(0, 0, 0, 1);
            ShowTimer.Start();
            ShowTime();
            //================初始化默认项============================

            ITEMS_init();
            Btn_rResultChoose(0);
            // Zero switches to the automatic view without powering down, since no port is open
            // yet.
            AutoProgramSet(0);
            //============================================
            ComPort.ReadTimeout = 8000;//设置超时时间
            // Timeouts are in milliseconds, so 8000 is eight seconds.
            ComPort.WriteTimeout = 8000;
            ComPort.ReadBufferSize = 1024;
            ComPort.WriteBufferSize = 1024;

            // Parameter controls stay disabled until enabled elsewhere; the power button waits for
            // COM_OpenSuccess.
            Button_ALLisfalse();             
            btn_Power.IsEnabled = false;
            // Attached once here, so the handler stays attached across later open and close
            // cycles.
            ComPort.DataReceived +=  ComReceive;
            // ComRec runs on its own foreground thread for the life of the process.
            System.Threading.Thread startListen = new System.Threading.Thread(ComRec);
            startListen.Start();
        }
  
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("确认是否要退出？", "退出", MessageBoxButton.YesNo);
            // Any answer other than No lets the window close.
            if (result == MessageBoxResult.No)
            {
                e.Cancel = true;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
            // Environment.Exit ends the process even while foreground threads such as ComRec are
            // still running.
            Environment.Exit(0);
        }

        //端口打开UI更新
        private void COM_OpenSuccess()
        {
            openBtn.Content = "断开编程器";
            Keyboard.Focus(AvailableComCbobox);//焦点设置到下拉列表
            openBtn.Foreground = new SolidColorBrush((Color.FromArgb(0xDF, 0x00, 0x00, 0x00)));//黑色字体
            OpenImage.Source = new BitmapImage(new Uri(@"image\On.png", UriKind.Relative));

            ComPortIsOpen = true;//端口 开          
            WaitClose = false;//监听继续
            btn_Power.IsEnabled = true;//电源使能
            AvailableComCbobox.Background = new SolidColorBrush(Color_ChangeString("#FF2D2E2F"));//下拉框 灰色
            AvailableComCbobox.Foreground = new SolidColorBrush(Color_ChangeString("#DFFF5858"));//下拉框 红字
            AvailableComCbobox.IsEnabled = false;
           
            //==============换行显示==============
            GUI_RecText("\n", false);//换行更新
            AddTime_Torectext();//换行更新
            GUI_RecText("确认编程产品型号:MT6816\n设置通信模式:SPI四线制\n设置编程电压:3.3V\n编程器已连接\n等待编程...\n", true);
                      

            if (Flag_MDorAU) //手动模式按键初始化//更新
            {
                btn_write.IsEnabled = true;
            }
            
            //====================================       
     
            try
            {
                // Send only starts a thread and returns, so write errors surface inside ComSend;
                // the pause gives that thread time to write.
                Send("$V,C,I,6816,0003,0003#");
                System.Threading.Thread.Sleep(100);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("数据发送失败！", "错误");
                return;
            }
        }

        //编程器端口打开                                      
        private void Com_OPEN()
        {
            try
            {
                // SelectedValue is the port name, taken from the com property through
                // SelectedValuePath.
                ComPort.PortName = AvailableComCbobox.SelectedValue.ToString();
                ComPort.BaudRate = 115200;
                ComPort.Parity = System.IO.Ports.Parity.None;
                ComPort.DataBits = 8;
                ComPort.StopBits = System.IO.Ports.StopBits.One;
                ComPort.Open();
            }
            catch
            {
                MessageBox.Show("打开失败！\n请检查端口号！");
                GetPort();
            }
        }

        //断开编程器关闭
        private void Com_Close()
        {
            // Power state and pending flags are cleared before the port closes, whatever the
            // outcome.
            BtnPowerIsOpen = false;
            Flag_Reg = false;
            Flag_Burn = false;

            Color ForegroundBrushcol = (Color)ColorConverter.ConvertFromString("#FF7F7F7F"); //标签位#FF7F7F7F                  
            LabPower.Content = "电源 关";
            LabPower.Foreground = new SolidColorBrush(ForegroundBrushcol);
            ImageBrush imageBrush = new ImageBrush();
            imageBrush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/image/powof2.png", UriKind.Absolute));
            btn_Power.Background = imageBrush; //btn_Power颜色皮肤  

            /*==============断开编程器iic器件电源的同时检查程序下载状态，主要针对重复操作的情况=================================*/
            try
            {
                autoSendTick.Stop();//定时器停止 

                // Pending bytes are discarded in both directions before the listener is asked to
                // stop.
                ComPort.DiscardOutBuffer(); //清空原始数据                                                                    
                ComPort.DiscardInBuffer();
                WaitClose = true;
                // The loop pumps the dispatcher rather than sleeping, so work the listener has
                // queued on the UI thread can still run while it is awaited.
                while (Listening)  //判断端口状态 
                {
                    DispatcherHelper.DoEvents();
                }
                ComPort.Close();
                WaitClose = false;
                SetAfterClose();
            }
            catch
            {
                // A failure while the port is already closed is treated as a lost connection.
                if (ComPort.IsOpen == false)
                {
                    SetComLose();
                } //检查端口
                else
                {
                    MessageBox.Show("断开失败，原因未知！");
                    return;
                }
            }
        }

        private void Button_Open(object sender, RoutedEventArgs e)
        {
            // Cleared on every press so a version or register state from an earlier connection is
            // not reused.
            Hardware_Version = "";   
            Flag_Reg= false;

            // No selection means no port was found at startup.
            if (AvailableComCbobox.SelectedValue == null)//端口号为空 
            {
                System.Windows.MessageBox.Show("无可用端口，连接失败!");
            }
            else if (ComPortIsOpen == false)//端口开
            {
                Com_OPEN();//编程器端口打开

                if (ComPort.IsOpen)
                {
                    try//发送读取编程器硬件版本号
                    {
                        Send("$V,V,V,0000,0000,0000#");
                        System.Threading.Thread.Sleep(100);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("数据错误！", "错误");
                        return;
                    }
                }
                System.Threading.Thread.Sleep(100);
                Com_Close();
            }
            else//端口关
            {
                power_off();
                Com_Close();//断开编程器
            }
        }

        /// <summary>
        /// true appends to the on-screen text and false appends to the log file only; both go
        /// through UIAction.
        /// </summary>
        private void GUI_RecText(string gtext, bool toRecText)//文本框更新
        {
            if (toRecText)
            {
                UIAction(() => recText.AppendText(gtext));
            }
            else
            {
                UIAction(() => File_ComLog(gtext));
            }
        }

        private void File_ComLog(string Writelog)//发送数据打印到log日志
        {
            // Invoke runs the append synchronously, so log lines are written in call order.
            this.Dispatcher.Invoke(new Action(() => File.AppendAllText(logFile.FileName, Writelog)));
        }


        private void Send(string text)//发送数据
        {
            // While a previous send is still running, the new text is not sent.
            if (Sending) return;

            _ComSend = new Thread(new ParameterizedThreadStart(ComSend));

            // SendSet is one shared instance, overwritten on every call.
            SendSet.SendSetData = text;
            SendSet.SendSetMode = false;

            _ComSend.Start(SendSet);
        }

        private void ComSend(object obj)
        {
            Byte[] buffer = null;
            // lock(this) keeps two send threads from writing to the port at the same time.
            lock (this)
            {
                Sending = true;
                #region======发送数据===
                buffer = Encoding.Default.GetBytes(SendSet.SendSetData);
                try
                {
                    // Writes in 1000-byte pieces; a 2500-byte buffer goes out as 1000, 1000 and
                    // 500 bytes.
                    int count = buffer.Length / 1000;
                    for (int i = 0; i < count; i++)
                    {
                        ComPort.Write(buffer, i * 1000, 1000); UIAction(new Action(() => { }));
                    }
                    if ((buffer.Length % 1000) != 0)
                    {
                        ComPort.Write(buffer, count * 1000, buffer.Length % 1000); UIAction(new Action(() => { }));
                    }
                }
                catch
                {
                    UIAction(new Action(() =>
            {
                if (ComPort.IsOpen == false)//检查端口
                {
                            SetComLose();
                }

                else
                {
                    MessageBox.Show("数据发送失败，原因未知！");
                }


            }));
                }
                // Cleared before the thread ends itself, so the next Send can start.
                Sending = false;
                _ComSend.Abort();
                #endregion            
            }
        }
        private void ReadData_ABZ()
        {
            // Read_ABZ already includes the plus one added in UpData.
            GUI_RecText("ABZ分辨率: " + Convert.ToString(Read_ABZ) + "\n\n", true);
            if (Flag_SETview)//配置芯片读值更新
            {
                tb_UorA.SelectedValue = "AB(1~1024)";
                tb_UVW.Text = Convert.ToString(Read_ABZ);
                cb_UorA();
            }
        }

        private void ReadData_UVW()//读取UVW模式
        {
            // Bit 7 of byte 4 selects the UVW report; otherwise the ABZ resolution is shown.
            if ((UI_PrintfData[4] & 0x80) == 0x80)
            {
                // Both branches on bit 7 of byte 5 produce the same output.
                if ((UI_PrintfData[5] & 0x80) == 0x80)
                {
                    GUI_RecText("UVW极对数: " + Convert.ToString(Read_UVW) + "\n\n", true);
                    recScrol.ScrollToBottom();
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_UorA.SelectedValue = "UVW 极对数(1~16)";
                        tb_UVW.Text = Convert.ToString(Read_UVW);
                        cb_UorA();
                    }
                }
                else
                {
                    GUI_RecText("UVW极对数: " + Convert.ToString(Read_UVW) + "\n\n", true);
                    recScrol.ScrollToBottom();
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_UorA.SelectedValue = "UVW 极对数(1~16)";
                        tb_UVW.Text = Convert.ToString(Read_UVW);
                        cb_UorA();
                    }
                }
            }
            else
            {
                ReadData_ABZ();
            }
        }

        private void ReadData_ZPLU()//读取Z脉冲宽度
        {
            GUI_RecText("Z脉冲宽度: ", true);
            // Bits 6 to 4 of byte 8; code 0x70 is shown as 1 LSB, the same as 0x00.
            switch (UI_PrintfData[8] & 0x70)
            {
                case 0x00:
                    GUI_RecText("1 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_Zpulse.SelectedValue = "1 LSB";
                    }
                    break;
                case 0x10:
                    GUI_RecText("2 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_Zpulse.SelectedValue = "2 LSB";
                    }
                    break;
                case 0x20:
                    GUI_RecText("4 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_Zpulse.SelectedValue = "4 LSB";
                    }
                    break;
                case 0x30:
                    GUI_RecText("8 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_Zpulse.SelectedValue = "8 LSB";
                    }
                    break;
                case 0x40:
                    GUI_RecText("12 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_Zpulse.SelectedValue = "12 LSB";
                    }
                    break;
                case 0x50:
                    GUI_RecText("16 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_Zpulse.SelectedValue = "16 LSB";
                    }
                    break;
                case 0x60:
                    GUI_RecText("180°", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_Zpulse.SelectedValue = "180°";
                    }
                    break;
                case 0x70:
                    GUI_RecText("1 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_Zpulse.SelectedValue = "1 LSB";
                    }
                    break;
            }
            GUI_RecText("\n\n", true);
        }

        private void ReadData_DIR()//旋转方向
        {
            // Bit 7 of byte 3 set means clockwise.
            if ((UI_PrintfData[3] & 0x80) == 0x80)
            {
                GUI_RecText("磁铁旋转方向: 顺时针\n\n", true);
                if (Flag_SETview) //配置芯片读值更新
                {
                    tb_DIR.SelectedValue = "顺时针";
                }
            }
            else
            {
                GUI_RecText("磁铁旋转方向: 逆时针\n" + "\n", true);
                if (Flag_SETview) //配置芯片读值更新
                {
                    tb_DIR.SelectedValue = "逆时针";
                }
            }
        }

        private void ReadData_PWMFQ()//读取PWM频率
        {
            // Bit 7 of byte 14 set means 500Hz.
            if ((UI_PrintfData[14] & 0x80) == 0x80)
            {
                GUI_RecText("PWM输出频率: 500Hz\n\n", true);
                if (Flag_SETview) //配置芯片读值更新
                {
                    tb_PWM_FQ.SelectedValue = "500Hz";
                }
            }
            else
            {
                GUI_RecText("PWM输出频率: 1000Hz\n\n", true);
                if (Flag_SETview) //配置芯片读值更新
                {
                    tb_PWM_FQ.SelectedValue = "1000Hz";
                }
            }
        }

        private void ReadData_BW()
        {
            GUI_RecText("芯片带宽: ", true);
            // Only three codes of the low six bits are recognised; any other value prints nothing
            // after the label and leaves tb_BW unchanged.
            switch (UI_PrintfData[11] & 0x3F)
            {
                case 0x00:
                    GUI_RecText("默认值", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_BW.SelectedValue = "默认值";
                    }
                    break;
                case 0x36:
                    GUI_RecText("中等值", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_BW.SelectedValue = "中等值";
                    }
                    break;
                case 0x24:
                    GUI_RecText("快速值", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_BW.SelectedValue = "快速值";
                    }
                    break;
                default:
                    break;
            }
            GUI_RecText("\n\n", true);
        }

        private void ReadData_HYST()//读取芯片磁滞
        {
            GUI_RecText("芯片磁滞: ", true);
            // Bit 7 of byte 8 becomes bit 2, and bits 7 and 6 of byte 10 become bits 1 and 0. For
            // example, byte 8 = 0x80 and byte 10 = 0x40 give 4 | 1 = 5, which is shown as 0.25
            // LSB.
            switch (((UI_PrintfData[8] & 0x80) >> 5) | ((UI_PrintfData[10] & 0xC0) >> 6))
            {
                case 0:
                    GUI_RecText("1 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_HYST.SelectedValue = "1 LSB";
                    }
                    break;
                case 1:
                    GUI_RecText("2 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_HYST.SelectedValue = "2 LSB";
                    }
                    break;
                case 2:
                    GUI_RecText("4 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_HYST.SelectedValue = "4 LSB";
                    }
                    break;
                case 3:
                    GUI_RecText("8 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_HYST.SelectedValue = "8 LSB";
                    }
                    break;
                case 4:
                    GUI_RecText("0 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_HYST.SelectedValue = "0 LSB";
                    }
                    break;
                case 5:
                    GUI_RecText("0.25 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_HYST.SelectedValue = "0.25 LSB";
                    }
                    break;
                case 6:
                    GUI_RecText("0.5 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_HYST.SelectedValue = "0.5 LSB";
                    }
                    break;
                case 7:
                    // Code 7 is shown as 1 LSB, the same as code 0.
                    GUI_RecText("1 LSB", true);
                    if (Flag_SETview) //配置芯片读值更新
                    {
                        tb_HYST.SelectedValue = "1 LSB";
                    }
                    break;
            }
            GUI_RecText("\n\n", true);
        }

        private void ReadData_Zero()
        {
            GUI_RecText("磁铁当前位置: " + Read_Zdeg.ToString("f3") + "\n\n", true);

            // The field is updated whether or not Flag_SETview is set.
            tb_zero_po.Text = Read_Zdeg.ToString("f3");//当前原始角度值
        }

        private void Show_ERRInfo(string information, bool ShowBox)//打印异常信息
        {
            GUI_RecText(information, true);
            if (ShowBox)
                System.Windows.MessageBox.Show(information);
        }

        //检查编程下载校准后的校准寄存器和ZERO_set寄存器是否一致
        private bool Check_Program_Mcu()
        {
            // Starts true; the result is the AND of every SEND_DATA_CK entry.
            Check_as = true;

            if (SEND_DATA_EN[6])
            {
                // An 18-bit count, byte 0 << 10 | (byte 1 >> 2) << 4 | byte 2 >> 4, is scaled to
                // degrees over 262144. For example, byte 0 = 0x80 with the others zero gives
                // 131072, which is 180.000°.
                ReZero = ((uint)((Read_ChipData[0] * 1024
                    + (Read_ChipData[1] >> 2) * 16
                    + Read_ChipData[2] / 16) * 360)) / 262144f;//重新读取零位角度
                // Zero_Counts is on a 4096-count scale, so 1024 counts is 90°.
                ReCheckZero = Math.Abs(Zero_Counts * 360.0 / 4096.0 - ReZero);//比较大小
                // Differences under 0.5° on either side of zero, including those near 360°, count
                // as a match and set entry 6 to 0; anything else sets it to 0xa5.
                if ((ReCheckZero >= 0.5) & (ReCheckZero <= 359.5))
                {
                    {
                        Dat_readback[6] = 0xa5;//满足条件 零位差异度
                    }
                }
                else
                {
                    Dat_readback[6] = 0;//角度转换寄存器0  	        	   
                }
            }

            // All entries start true, so entries that are not enabled never fail the check.
            for (int i = 0; i < 10; i++)
            {
                SEND_DATA_CK[i] = true;
            }

            //比较两个寄存器地址值是否相等
            for (int i = 0; i < 10; i++)
            {
                if (SEND_DATA_EN[i])
                {
                    if (Dat_readback[i] == Dat_write[i])
                    {
                        SEND_DATA_CK[i] = true;
                    }
                    else
                    {
                        SEND_DATA_CK[i] = false;
                    }
                }
            }

            for (int i = 0; i < 10; i++)
            {
                Check_as &= SEND_DATA_CK[i];
            }
            return Check_as;
        }

        private void ReadAngleOnly_Change()
        {
            // Flag_DatUPD is only cleared here and never set, so the caller must set it true
            // before each call.
            for (int i = 0; i < 3; i++)
            {
                Flag_DatUPD &= Flag_ReadUpdata[i];
            }
            Flag_DatUPD &= Flag_ReadUpdata[13];
            if (Flag_DatUPD)//标志1受到数据
            {
                UpData();//读取信息转换
                // IDs 0 and 255 are rejected outright, and bits 7 and 0 must both be set.
                if ((Read_ChipID != 0) && (Read_ChipID != 255))
                {
                    if ((Read_ChipID & 0x81) == 0x81)
                    {
                        AddTime_Torectext();
                        ReadData_Zero();
                        recScrol.ScrollToBottom();
                    }
                    else
                    {
                        power_off();
                        Show_ERRInfo("芯片读取异常\n请检查芯片连接\n\n", true);
                    }
                }
                else
                {
                    power_off();
                    Show_ERRInfo("芯片读取异常\n请检查芯片连接\n\n", true);
                }
            }
        }

        private void PrintfData()//读取寄存器
        {           
            if (Flag_MDorAU)//手动不打印时间
            {    
                GUI_RecText("\n------------------------\n", true);
            }
            else
            {
                AddTime_Torectext();
                GUI_RecText("\n------------------------\n\n", true);
            }
            ReadData_UVW();
            ReadData_ZPLU();
            ReadData_DIR();
            ReadData_HYST();
            ReadData_BW();
            ReadData_Zero();
            ReadData_PWMFQ();
            // MTP_PAGE is a 4-bit value: 0 gives 4 remaining, 1 gives 3, 2 to 3 give 2, 4 to 7
            // give 1, and 8 to 15 give 0.
            if (MTP_PAGE >= 0x08)//读取已编程次数
            {
                GUI_RecText("剩余可编程次数 0\n", true);
                lab_MPP.Content = 0;
            }
            else if ((MTP_PAGE < 0x08) && (MTP_PAGE >= 0x04))
            {
                GUI_RecText("剩余可编程次数 1\n", true);
                lab_MPP.Content = 1;
            }
            else if ((MTP_PAGE < 0x04) && (MTP_PAGE >= 0x02))
            {
                GUI_RecText("剩余可编程次数 2\n", true);
                lab_MPP.Content = 2;
            }
            else if ((MTP_PAGE < 0x02) && (MTP_PAGE >= 0x01))
            {
                GUI_RecText("剩余可编程次数 3\n", true);
                lab_MPP.Content = 3;
            }
            else if (MTP_PAGE < 0x01)
            {
                GUI_RecText("剩余可编程次数 4\n", true);
                lab_MPP.Content = 4;
            }
            else
            {
                GUI_RecText("剩余可编程次数 0\n", true);
                lab_MPP.Content = 0;
            }
            if (Flag_MDorAU)
            {
                GUI_RecText("------------------------\n", true);
            }
            else
            {
                GUI_RecText("\n------------------------\n", true);
            }
           
            recScrol.ScrollToBottom();
        }

        private void PowerOn_DatareadCheck()
        {
            // Two reads must agree before the data is used; Read_Count 0 marks the first read and
            // 1 the second.
            if (Read_Count == 0)
            {
                // The first read is cloned because the second read is compared against
                // Read_ChipData itself.
                Read_ChipData_power = (byte[])Read_ChipData.Clone();
                Read_Count = 1;
                Flag_PowerOnCheck = false;
                Vo_Read_ChipData();//第一次读取转换
            }
            else  if (Read_Count == 1)//双确认读取
            {
                Read_ChipData_poweron = Read_ChipData;
                for (int i = 0; i < 12; i++)
                {
                    PowerOnCheck[i] = false;
                }
                for (int i = 0; i < 12; i++)//判断两次结果一致性
                {
                    // Bytes 3 to 14 are compared; bytes 0 to 2, which UpData decodes as the angle,
                    // are left out.
                    if (Read_ChipData_power[i + 3] == Read_ChipData_poweron[i + 3])
                        PowerOnCheck[i] = true;
                }
                Flag_PowerOnCheck = true;
                for (int i = 0; i < 12; i++)
                {
                    Flag_PowerOnCheck &= PowerOnCheck[i];
                }
                if (Flag_PowerOnCheck)//测试两次一致
                {
                    // The automatic view runs PowerOn_Readcheck, and the manual view prints the
                    // registers.
                    if (Flag_MDorAU)
                    {
                        PowerOn_Readcheck();
                    }
                    else
                    {
                        PrintfData();
                    }
                }
                else
                {
                    Btn_rResultChoose(2);//结果失败selet 2
                    power_off();
                    Show_ERRInfo("芯片数据读取异常\n请检查芯片连接环境\n\n", true);//打印信息
                }
            }
        }

        private void UpData()//读取信息转换
        {
            // UI_PrintfData refers to the same array as Read_ChipData, not a copy.
            UI_PrintfData = Read_ChipData;

            Read_Zdeg = ((uint)((UI_PrintfData[0] * 1024
                + (UI_PrintfData[1] >> 2) * 16
                + UI_PrintfData[2] / 16) * 360)) / 262144f;
            // A 12-bit field plus one, range 1 to 4096; a low nibble of 0x3 in byte 6 with byte 7
            // = 0xFF gives 3*256 + 255 + 1 = 1024.
            Read_ABZ = (uint)(UI_PrintfData[6] & 0x0f) * 256 + UI_PrintfData[7] + 1;
            // The high nibble of byte 6 plus one, range 1 to 16, matching the "UVW 极对数(1~16)"
            // item.
            Read_UVW = (uint)((UI_PrintfData[6] & 0xf0) / 16) + 1;
            MTP_PAGE = (ushort)(UI_PrintfData[12] & 0x0f);

        }

        private bool PowerOn_CheckRegister()
        {
            // The ID must have bits 7 and 0 set and must not be 0xff; each of the three extra
            // bytes must then match its masked value, and the first mismatch returns false.
            if (((Read_ChipID & 0x81) == 0x81) && (Read_ChipID != 0xff))
            {
                if ((Read_OtherCheckData[0] & 0x0f) == 0x04)
                {
                    if ((Read_OtherCheckData[1] & 0x1f) == 0x18)
                    {
                        if ((Read_OtherCheckData[2] & 0xf7) == 0x11)
                        {
                            return true;

                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
