/*
 * Shows the help pop-ups, minimizes the window, switches between the automatic-programming and
 * manual-debug modes, and sends chip power commands over the serial port. A mode switch sets
 * Flag_MDorAU and the visibility of the read and power controls, then writes a blank line, a
 * timestamp and a message to the log through GUI_RecText and AddTime_Torectext. Manual mode opens
 * only after a modal dialog returns the number 1111. Each power button checks the port, sends one
 * command frame, waits, logs, and then hides all three power buttons.
 */
namespace SerialCom
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.IO.Ports;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        #region 窗口操作        
         /// <summary>
         /// Each help handler only shows fixed text with a question icon; no window state changes.
         /// </summary>
         private void img_help15_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("   开启自动校准功能\n   该按钮仅对芯片CAN_EN管脚输入逻辑高电平\n   此时外部需要使用匀速转动的1对极磁场，转动完整的64个及以上周期   \n磁场旋转速度需与芯片配置相符\n\n   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！", "开启自校准", MessageBoxButton.OK, MessageBoxImage.Question);
        }

        private void img_help16_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("   该按钮可查询芯片自校准结果\n   自校准结果以实际返回值为准0x113[7:6]\n\n   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！", "自校准结果查询", MessageBoxButton.OK, MessageBoxImage.Question);
        }

        private void img_help17_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("   此按钮可将上述编程参数顺序写入芯片中，并固化\n   因芯片固化时间较长(3-5s),请点击此按钮后耐心等待编程完成,切勿\n   连续多次点击此按钮！\n\n   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！", "参数编程", MessageBoxButton.OK, MessageBoxImage.Question);
        }

        private void img_help18_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("   进行自动校准时需要设置此参数以配合电机实际转动的速度\n   0x00E[6:4]\n   强烈建议将此速度与电机实际转速设置为同一值以保证校准性能\n   注意转速区间值包含下边界不包含上边界！\n\n   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！", "自校准转速", MessageBoxButton.OK, MessageBoxImage.Question);
        }

        private void img_help19_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("   芯片剩余可编程次数显示芯片还可编程多少次\n   因为本芯片寄存器掉电保存模式是MTP模式，该模式有次数限制\n   目前出厂最大剩余可编程次数为4次或者更少，当芯片剩余可编程次数为0时\n   芯片编程参数将不会再被保存为掉电保存模式，故请谨慎操作！\n\n   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！", "剩余可编程次数", MessageBoxButton.OK, MessageBoxImage.Question);
        }

        //////////////////////////////////////////////////////////////////////////////////////////
        private void Btn_Min_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        //////////////////////////////////////////////////////////////////////////////////////////
        private bool FunctionAdd_Password(string sPassWord)
        {
            ushort sGetPassWord = 0;
            InfoWindow FuncShow = new InfoWindow
            {
                Owner = this
            };
            // getVers is set before the modal ShowDialog call and read again after it returns, so
            // the dialog's final text is what gets checked.
            FuncShow.getVers = sPassWord;
            FuncShow.ShowDialog();
            // Text that is not a whole number from 0 to 65535, such as an empty string or "70000",
            // fails TryParse and returns false.
            if (!ushort.TryParse(FuncShow.getVers, out sGetPassWord))
            {
                return false;
            }
            // The value is compared after parsing, so "1111" and "01111" both pass, and any other
            // number fails.
            if (sGetPassWord == 1111)
            {
                return true;
            }
            else
            {
                return false;
            }

        }//返回是否成功

        private void AutoProgramSet(ushort sWinPow)
        {
            Register.Visibility = Visibility.Hidden;
            // BeginInvoke queues the tab change, so it runs after this method and the current
            // handler return, not right away.
            this.Dispatcher.BeginInvoke(new Action(() => TabCon_6825.SelectedIndex = 0));
            Flag_TabCon = false;
            Menu_Titel.Header = "自动编程界面";
            btn_write.Content = "一键编程";
            Flag_MDorAU = true;

            btn_Read.Visibility = Visibility.Hidden;
            btn_Power.Visibility = Visibility.Hidden;
            LabPower.Visibility = Visibility.Hidden;

            Keyboard.Focus(btn_rResult);

            // Menu_Au_Click passes 1, so switching from the menu always powers the chip off and
            // resets the result choice, while 0 skips both.
            if (sWinPow != 0)
            {
                power_off();
                Btn_rResultChoose(0);
            }
            GUI_RecText("\n", false);
            AddTime_Torectext();
            GUI_RecText("进入自动编程界面！\n", true);
        }

        private void MDProgramSet()
        {
            // The "123456" argument only fills the dialog's getVers field; the check is against
            // 1111.
            bool passBool = FunctionAdd_Password("123456");

            // If the check fails, nothing changes and the current mode stays. Unlike
            // AutoProgramSet, success here leaves Register, the selected tab and Flag_TabCon as
            // they are.
            if (passBool)
            {
                Menu_Titel.Header = "手动调试界面";
                btn_write.Content = "参数编程";
                Flag_MDorAU = false;

                btn_Read.Visibility = Visibility.Visible;
                btn_Power.Visibility = Visibility.Visible;
                LabPower.Visibility = Visibility.Visible;

                power_off();
                Btn_rResultChoose(0);
                GUI_RecText("\n", false);
                AddTime_Torectext();
                GUI_RecText("进入手动调试界面！\n", true);
            }
        }

        private void Menu_MD_Click(object sender, RoutedEventArgs e)
        {
            MDProgramSet();

        }

        private void Menu_Au_Click(object sender, RoutedEventArgs e)
        {
            AutoProgramSet(1);
        }

        /// <summary>
        /// Both key handlers mark every key event as handled, so key presses on this button are
        /// swallowed.
        /// </summary>
        private void openBtn_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void openBtn_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        //芯片电源控制
        #region
        private void btn_HVPP0_Click(object sender, RoutedEventArgs e)
        {
            // A closed port shows an error and returns before the buttons are hidden, so they stay
            // available.
            if (ComPort.IsOpen)
            {
                try
                {
                    // The three power handlers send the same frame and differ only in the last
                    // field: 0000 here, 0003 and 0007 in the other two.
                    Send("$R,P,W,0003,0003,0000#"); 

                    // Thread.Sleep runs on the UI thread, so the window freezes for 100 ms before
                    // the log line is added.
                    Thread.Sleep(100);
                    recTBox.Text += "芯片通信电源关闭！\n";

                }
                catch (Exception)
                {
                    // Any exception from Send or the log update shows this error and returns, and
                    // the power buttons stay visible.
                    MessageBox.Show("数据 错误！", "错误");
                    return;
                }
            }
            else
            {
                MessageBox.Show("串口未连接！", "错误");
                return;
            }

            // This runs only after a successful send, and all three buttons are hidden together
            // whichever one was pressed.
            this.btn_HVPP0.Visibility = Visibility.Hidden;
            this.btn_HVPP3.Visibility = Visibility.Hidden;
            this.btn_HVPP7.Visibility = Visibility.Hidden;
        }

        private void btn_HVPP3_Click(object sender, RoutedEventArgs e)
        {
            if (ComPort.IsOpen)
            {
                try
                {
                    // Same flow as btn_HVPP0_Click; only the final field of the frame and the log
                    // text differ.
                    Send("$R,P,W,0003,0003,0003#"); 

                    Thread.Sleep(100);
                    recTBox.Text += "芯片通信电源开启！\n";
                }
                catch (Exception)
                {
                    MessageBox.Show("数据 错误！", "错误");
                    return;
                }
            }
            else
            {
                MessageBox.Show("串口未连接！", "错误");
                return;
            }

            this.btn_HVPP0.Visibility = Visibility.Hidden;
            this.btn_HVPP3.Visibility = Visibility.Hidden;
            this.btn_HVPP7.Visibility = Visibility.Hidden;
        }

        private void btn_HVPP7_Click(object sender, RoutedEventArgs e)
        {
            if (ComPort.IsOpen)
            {
                try
                {
                     // Same flow again, with final field 0007 and a log line about the programming
                     // power.
                     Send("$R,P,W,0003,0003,0007#"); 

                    Thread.Sleep(100);
                    recTBox.Text += "芯片烧录电源开启！\n";
                }
                catch (Exception)
                {
                    MessageBox.Show("数据 错误！", "错误");
                    return;
                }
            }
            else
            {
                MessageBox.Show("串口未连接！", "错误");
                return;
            }

            this.btn_HVPP0.Visibility = Visibility.Hidden;
            this.btn_HVPP3.Visibility = Visibility.Hidden;
            this.btn_HVPP7.Visibility = Visibility.Hidden;
        }
        #endregion
        #endregion
    }
}
