/*
 * Builds chip register writes from the option panel, sends them over the serial port, and handles
 * the power, read, close and key-filter controls of the main window. btn_write_Click checks the
 * text boxes first. In manual mode it then calls PowerOn_Readcheck, which asks Data_Deal to merge
 * the checked options into a copy of the last-read chip bytes and fill the shared SEND_DATA_EN,
 * SEND_DATA_HEX and Dat_write arrays. Each enabled slot is then written and read back through
 * Vo_Read_ChipData. The Flag_* fields set here pick which kind of read runs next, so they must be
 * set before each Vo_Read_ChipData call.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.IO.Compression;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace SerialCom
{
    public partial class MainWindow : Window
    {
        #region 按钮控制

        /// <summary>
        /// Powers the chip with two serial commands, then reads its data and refreshes the panel.
        /// If the port is closed, it only shows an error.
        /// </summary>
        private void power_on()//芯片启动
        {
            if (ComPort.IsOpen == true)
            {
                try                                                                   //捕获本次异常错误
                {
                    System.Threading.Thread.Sleep(100);
                    GUI_RecText("\n", false);
                    AddTime_Torectext();
                    GUI_RecText("芯片电源上电！\n", true);
                    Btn_rResultChoose(0);
                    // Thread.Sleep runs on the UI thread, so the window does not respond for about
                    // 600 ms over these pauses. Btn_Close_Click sends the matching pair of
                    // commands in the reverse order.
                    Send("$R,P,W,0003,0001,0003#");
                    System.Threading.Thread.Sleep(200);
                    Send("$R,P,W,0003,0003,0003#");
                    System.Threading.Thread.Sleep(300);

                    // These flags are cleared and Read_Count is set to 0 so that Vo_Read_ChipData
                    // does a plain power-on read. PowerOn_Readcheck instead sets Flag_SETview,
                    // Flag_Check and Read_Count 2 for its read after writing.
                    Flag_SELAngle = false;
                    Flag_Reg = false;
                    Flag_SETview = false;
                    Read_Count = 0;
                    Flag_PowerOnCheck = false;
                    Flag_Check = false;
                    Flag_Burn = false;

                    Vo_Read_ChipData();//读取芯片数据

                    // Runs each cb_ helper, the same ones the checkbox click handlers below call,
                    // so every option control is refreshed once after the read.
                    Button_ALListrue();
                    cb_DIR(); cb_UVW();cb_Zplu(); cb_Zedge(); cb_Zphase(); cb_Zdeg(); cb_Zoffset();
                    cb_PWM_FQ(); cb_PWM_POL(); cb_PWM_SEL(); cb_HYST(); cb_BW(); cb_useid(); cb_CALFREQ();

                    // btn_Power_Click checks BtnPowerIsOpen to choose on or off. If an exception
                    // is thrown before this line, the flag stays false and the next click tries
                    // power-on again.
                    BtnPowerIsOpen = true;
                    var tc = (Color)ColorConverter.ConvertFromString("#FFFF5858");
                    LabPower.Content = "电源 开";
                    LabPower.Foreground = new SolidColorBrush(tc);
                    ImageBrush im = new ImageBrush();
                    im.ImageSource = new BitmapImage(new Uri("pack://application:,,,/image/powon2.png", UriKind.Absolute));
                    btn_Power.Background = im;

                }
                catch (System.Exception)                                      //当异常时，返回异常信息，没捕获到异常的不会返回
                {
                    MessageBox.Show("数据发送异常！", "错误");
                    return;
                }
            }
            else
            {
                MessageBox.Show("串口未连接！", "错误");
            }
        }
        /// <summary>
        /// Toggles power, choosing the _CHIPONLY variants while the register tab is unlocked
        /// (Flag_TabCon, set in LabPower_MouseRightButtonDown).
        /// </summary>
        private void btn_Power_Click(object sender, RoutedEventArgs e)
        {
            if (BtnPowerIsOpen == false)
            {
                if (Flag_TabCon == true)
                {
                    power_on_CHIPONLY();

                }
                else
                {
                    power_on();

                }
            }
            else
            {
                if (Flag_TabCon == true)
                {
                    power_off_CHIPONLY();

                }
                else
                {
                    power_off();
                }
                
            }
        }
        /// <summary>
        /// Returns 1 if at least one register slot is enabled for writing, otherwise 0. It starts
        /// from the bytes last read from the chip, so any bit no checked option touches is written
        /// back unchanged. Slot i of SEND_DATA_EN, SEND_DATA_HEX and Dat_write maps to Hex_GUIData
        /// bytes 3, 4, 5, 6, 7, 8, (zero offset), 10, 11, 14.
        /// </summary>
        private int Data_Deal()
        {
            int TC = 0;
            bool Send_En = false;
            int i;
       

            // Read_ChipData must already hold at least 15 bytes from a chip read, or the copied
            // values are whatever was there before.
            for (TC = 0; TC < 15; TC++) { Hex_GUIData[TC] = Read_ChipData[TC]; }

            // Only the send flags are cleared here; PowerOn_Readcheck clears Flag_DataCheck before
            // calling.
            for (TC = 0; TC < 10; TC++)
            {
                SEND_DATA_EN[TC] = false;
            }
            if (Cb_UVW.IsChecked == true)
            {

                // The output mode comes from the tb_UorA text, which must match one of these
                // labels exactly.
                if (tb_UorA.Text == "AB(1~1024)")//处理
                {
                    Flag_DataCheck[0] = true;
                    Flag_DataCheck[1] = false;
                    Flag_DataCheck[2] = false;

                    // Resolution 1..1024 is stored minus one. For example, 1024 becomes 1023 =
                    // 0x3FF, which fits in 12 bits.
                    ushort ABZ_tt = Convert.ToUInt16(ABZ_RES - 1);

                    // AB mode clears bit 7 of both byte 4 and byte 5.
                    Hex_GUIData[4] = (byte)(Hex_GUIData[4] & (0x7f));
                    Hex_GUIData[5] = (byte)(Hex_GUIData[5] & (0x7f));//关闭UVW和-A-B AZ1使能

                    // Splits the 12-bit value: bits 8-11 go into the low nibble of byte 6 (high
                    // nibble kept), and bits 0-7 fill byte 7. With 0x3FF, byte 6 ends in 0x3 and
                    // byte 7 is 0xFF.
                    Hex_GUIData[6] = (byte)(((ABZ_tt >> 8) & 0x0f) | (Hex_GUIData[6] & (0xf0)));
                    Hex_GUIData[7] = (byte)(ABZ_tt & 0xff);

                    // Slots 1-4 are bytes 4-7, every byte changed above.
                    SEND_DATA_EN[1] = true;
                    SEND_DATA_EN[2] = true;
                    SEND_DATA_EN[3] = true;
                    SEND_DATA_EN[4] = true;//射向需要重写ABZ的寄存器数据

                }
                else if (tb_UorA.Text == "UVW 极对数(1~16)")
                {
                    Flag_DataCheck[0] = false;
                    Flag_DataCheck[1] = true;
                    Flag_DataCheck[2] = false;
                    Hex_ZN = 0;
                    // Pole pairs 1..16 are stored minus one in the high nibble of byte 6. For
                    // example, 4 pole pairs gives 3, which becomes 0x30 ORed with byte 6's low
                    // nibble.
                    Int16 UVW_tt = Convert.ToInt16(UVW_RES - 1);
                    Hex_UVW = (byte)(((UVW_tt << 4) & 0xf0) |( Hex_GUIData[6] & 0x0f) );
                    
                    // UVW mode sets bit 7 of byte 4 and clears bit 7 of byte 5; byte 7 is left
                    // alone, so slot 4 is not enabled.
                    Hex_GUIData[4] = (byte)(Hex_GUIData[4] | ( 0x80));
                    Hex_GUIData[5] = (byte)(Hex_GUIData[5] & (0x7f));
                    Hex_GUIData[6] = Hex_UVW;
                    SEND_DATA_EN[1] = true;
                    SEND_DATA_EN[2] = true;
                    SEND_DATA_EN[3] = true;
                }
                else if (tb_UorA.Text == "-A-B(1~1024)")
                {
                    Flag_DataCheck[0] = false;
                    Flag_DataCheck[1] = false;
                    Flag_DataCheck[2] = true;

                    ushort ABZ1_tt = Convert.ToUInt16(ABZ1_RES - 1);
                    // -A-B mode sets bit 7 in both byte 4 and byte 5, the opposite of AB mode. It
                    // then writes the 12-bit resolution the same way AB mode does.
                    Hex_ZN = 0x80;
                    Hex_UVW = (byte)(Hex_GUIData[5] | Hex_ZN);
                    Hex_GUIData[4] = (byte)(Hex_GUIData[4] | (0x80));
                    Hex_GUIData[5] = Hex_UVW;
                    Hex_GUIData[6] = (byte)(((ABZ1_tt >> 8) & 0x0f) | (Hex_GUIData[6] & (0xf0)));
                    Hex_GUIData[7] = (byte)(ABZ1_tt & 0xff);
                    SEND_DATA_EN[1] = true;
                    SEND_DATA_EN[2] = true;
                    SEND_DATA_EN[3] = true;
                    SEND_DATA_EN[4] = true;//-A-B信号  将GUI数据写入
                }
                else
                {
                    // Unknown mode text changes no byte and enables no slot.
                    Flag_DataCheck[0] = false;
                    Flag_DataCheck[1] = false;
                    Flag_DataCheck[2] = false;
                }
            }//UVW,UorA

            if (Cb_Zplu.IsChecked == true)
            {
                Flag_DataCheck[4] = true;

                // The Z pulse width is a 3-bit code placed in bits 4-6 of byte 8.
                switch (tb_Zpulse.Text)
                {
                    case "1 LSB":
                        Hex_ZWID = 0x00;
                        break;
                    case "2 LSB":
                        Hex_ZWID = 0x10;
                        break;
                    case "4 LSB":
                        Hex_ZWID = 0x20;
                        break;
                    case "8 LSB":
                        Hex_ZWID = 0x30;
                        break;
                    case "12 LSB":
                        Hex_ZWID = 0x40;
                        break;
                    case "16 LSB":
                        Hex_ZWID = 0x50;
                        break;
                    case "180°":
                        Hex_ZWID = 0x60;
                        break;
                    default:
                        // Unlisted text stops Data_Deal at once with 0. The hex strings are then
                        // not rebuilt, and PowerOn_Readcheck reports a configuration error.
                        return 0;
                }

                // Mask 0x8F keeps bit 7 (hysteresis) and the low nibble of byte 8.
                Hex_GUIData[8] = (byte)((Hex_GUIData[8] & 0x8F) |Hex_ZWID);
                SEND_DATA_EN[5] = true;
            }

            if (Cb_DIR.IsChecked == true)
            {
                Flag_DataCheck[3] = true;

                switch (tb_DIR.Text)
                {
                    case "逆时针":
                        Hex_DIR = 0x00;
                        break;
                    case "顺时针":
                        Hex_DIR = 0x80;
                        break;
                    default:
                        return 0;


                }
                // Direction is bit 7 of byte 3, which is slot 0.
                Hex_GUIData[3] = (byte)((Hex_GUIData[3] & 0x7F) |  Hex_DIR );
                SEND_DATA_EN[0] = true;
            }

            if (Cb_PWM_FQ.IsChecked == true)
            {
                Flag_DataCheck[9] = true;
                // Unlike the other options, unmatched PWM text falls back to 0x00 instead of
                // aborting.
                if (tb_PWM_FQ.Text == "1000Hz")
                {
                    Hex_PWMFQ = 0x00;
                }
                else if (tb_PWM_FQ.Text == "500Hz")
                {
                    Hex_PWMFQ = 0x80;
                }
                else
                {
                    Hex_PWMFQ = 0x00;
                }
                // PWM frequency is bit 7 of byte 14, which is slot 9.
                Hex_GUIData[14] = (byte)((Hex_GUIData[14] & 0x7f) |  Hex_PWMFQ );
                SEND_DATA_EN[9] = true;
            }

            if (Cb_BW.IsChecked == true)
            {
                Flag_DataCheck[11] = true;

                switch (tb_BW.Text)
                {
                    case "默认值":
                        Hex_BW = 0x00;
                        break;
                    case "中等值":
                        Hex_BW = 0x36;
                        break;
                    case "快速值":
                        Hex_BW = 0x24;
                        break;
                    default:
                        return 0;

                }
                // Mask 0xC0 keeps bits 6-7; the bandwidth code fills bits 0-5 of byte 11 (slot 8).
                Hex_GUIData[11] = (byte)((Hex_GUIData[11] & 0xc0) | Hex_BW);
                SEND_DATA_EN[8] = true;
            }
            if (Cb_HYST.IsChecked == true)
            {
                Flag_DataCheck[12] = true;

                switch (tb_HYST.Text)
                {
                    case "1 LSB":
                        Hex_HYST = 0x00;
                        break;
                    case "2 LSB":
                        Hex_HYST = 0x01;
                        break;
                    case "4 LSB":
                        Hex_HYST = 0x02;
                        break;
                    case "8 LSB":
                        Hex_HYST = 0x03;
                        break;
                    case "0 LSB":
                        Hex_HYST = 0x04;
                        break;
                    case "0.25 LSB":
                        Hex_HYST = 0x05;
                        break;
                    case "0.5 LSB":
                        Hex_HYST = 0x06;
                        break;
                    default:
                        return 0;

                }
                // The 3-bit hysteresis code is split across two bytes. For example, "0.25 LSB" =
                // 0x05: bit 2 (0x04 << 5 = 0x80) becomes bit 7 of byte 8, and bits 0-1 (0x01 << 6
                // = 0x40) become bits 6-7 of byte 10.
                int HYST_bit2 = (Hex_HYST & 0x04);
                int HYST_bit01 = (Hex_HYST & 0x03);
                byte HYST_bit2_h = (byte)(HYST_bit2 << 5);
                byte HYST_bit01_h = (byte)(HYST_bit01 << 6);
                Hex_GUIData[8] = (byte )((Hex_GUIData[8] & 0x7f )| HYST_bit2_h );
                Hex_GUIData[10] = (byte)((Hex_GUIData[10] & 0x3f) |HYST_bit01_h);
                // Byte 8 is shared with the Z pulse width; each field's mask keeps the other's
                // bits, so the order of the two blocks does not matter.
                SEND_DATA_EN[5] = true;
                SEND_DATA_EN[7] = true;
            }
            if (Cb_Zdeg.IsChecked == true)
            {
                Flag_DataCheck[5] = true;
                // The offset is in degrees and is turned into counts of a 4096-count turn. For
                // example, -90 becomes 270, which gives 270 * 4096 / 360 = 3072.
                if (Cb_Zoffset.IsChecked == true)//勾选零点偏移     单位为度
                {
                    Flag_DataCheck[6] = true;

                    Double offset_deg = Convert.ToDouble(tb_zero_of.Text);

                    if (offset_deg < 0) { offset_deg = offset_deg + 360; }
                    Zero_Counts = (offset_deg) * 4096 / 360;
                }
                else
                {
                    Zero_Counts = 0;
                }
                // Adding 0.5 and truncating rounds to the nearest count. An input that rounds up
                // to 4096 is a whole turn and is written as 0, so it fits the 12-bit field.
                Hex_Zero = (UInt16)((UInt16)(Zero_Counts + 0.5) % 4096);
                // Slot 6 is enabled, but its data string below is always "0000". PowerOn_Readcheck
                // sends Hex_Zero separately with its own command.
                SEND_DATA_EN[6] = true;


            }

            // X4 pads a byte to four hex digits (for example, 0x80 becomes "0080"), the form the
            // write command expects.
            SEND_DATA_HEX[0] = String.Format("{0:X4}", Hex_GUIData[3]);
            SEND_DATA_HEX[1] = String.Format("{0:X4}", Hex_GUIData[4]);
            SEND_DATA_HEX[2] = String.Format("{0:X4}", Hex_GUIData[5]);
            SEND_DATA_HEX[3] = String.Format("{0:X4}", Hex_GUIData[6]);
            SEND_DATA_HEX[4] = String.Format("{0:X4}", Hex_GUIData[7]);
            SEND_DATA_HEX[5] = String.Format("{0:X4}", Hex_GUIData[8]);
            SEND_DATA_HEX[6] = String.Format("{0:X4}", 0);
            SEND_DATA_HEX[7] = String.Format("{0:X4}", Hex_GUIData[10]);
            SEND_DATA_HEX[8] = String.Format("{0:X4}", Hex_GUIData[11]);
            SEND_DATA_HEX[9] = String.Format("{0:X4}", Hex_GUIData[14]);
            // Send_En becomes true if any slot was enabled, and each hex string is parsed back
            // into a byte for Dat_write.
            for (i = 0; i < 10; i++)
            {
                Send_En |= SEND_DATA_EN[i];

                Dat_write[i] = Convert.ToByte(SEND_DATA_HEX[i], 16);
            }
            // Only the high nibble of slot 5's byte is kept in Dat_write.
            Dat_write[5] = (byte)(0xf0 & (Dat_write[5]));

            if (Send_En == true)
                return 1;
            else
                return 0;
        }


        #endregion


        /// <summary>
        /// Sends seven read commands 60 ms apart, clearing one receive flag after each:
        /// Flag_Read_OtherCheckData 0-2, then Flag_ReadUpdata 0-2 and 13. It sets Flag_SELAngle
        /// only after the last one.
        /// </summary>
        private void btn_Zero_deg_Click(object sender, RoutedEventArgs e)
        {
            Flag_Reg = false;
            if (ComPort.IsOpen == true)
            {
                try                                                                   //捕获本次异常错误
                {
                    Send("$C,S,R,6816,0002,FFFF#");
                    System.Threading.Thread.Sleep(60);
                    Flag_Read_OtherCheckData[0] = false;
                    Send("$C,S,R,6816,0008,FFFF#");
                    System.Threading.Thread.Sleep(60);
                    Flag_Read_OtherCheckData[1] = false;
                    Send("$C,S,R,6816,0042,FFFF#");
                    System.Threading.Thread.Sleep(60);
                    Flag_Read_OtherCheckData[2] = false;


                    Send("$C,S,R,6816,0003,FFFF#");
                    System.Threading.Thread.Sleep(60);
                    Flag_ReadUpdata[0] = false;
                    Send("$C,S,R,6816,0004,FFFF#");
                    System.Threading.Thread.Sleep(60);
                    Flag_ReadUpdata[1] = false;
                    Send("$C,S,R,6816,0005,FFFF#");
                    System.Threading.Thread.Sleep(60);
                    Flag_ReadUpdata[2] = false;


                    Send("$C,S,R,6816,0000,FFFF#");
                    System.Threading.Thread.Sleep(60);
                    Flag_ReadUpdata[13] = false;
                    Flag_SELAngle = true;

                }
                catch (System.Exception)                                        //当异常时，返回异常信息，没捕获到异常的不会返回
                {
                    MessageBox.Show("发送数据异常", "错误");
                }
            }
            else
            {
                MessageBox.Show("串口未连接", "错误");

            }
        }
        /// <summary>
        /// Each checkbox click handler below only calls its matching cb_ helper; power_on calls the
        /// same helpers.
        /// </summary>
        private void Cb_All_Click(object sender, RoutedEventArgs e)
        {
            cb_all();


        }

        private void Cb_ABZ_Click(object sender, RoutedEventArgs e)
        {

        }

        #region 判断控制
        private void Cb_UVW_Click(object sender, RoutedEventArgs e)
        {
            cb_UVW();
        }


        private void Cb_Zplu_Click(object sender, RoutedEventArgs e)
        {
            cb_Zplu();

        }

        private void Cb_ZEDGE_Click(object sender, RoutedEventArgs e)
        {
            cb_Zedge();
        }

        private void Cb_ZPHASE_Click(object sender, RoutedEventArgs e)
        {
            cb_Zphase();
        }
        private void Cb_Zdeg_Click(object sender, RoutedEventArgs e)
        {
            cb_Zdeg();

        }

        private void Cb_Zoffset_Click(object sender, RoutedEventArgs e)
        {
            cb_Zoffset();
        }

        private void Cb_DIR_Click(object sender, RoutedEventArgs e)
        {
            cb_DIR();
        }
        private void Cb_PWM_FQ_Click(object sender, RoutedEventArgs e)
        {
            cb_PWM_FQ();
        }

        private void Cb_PWM_POL_Click(object sender, RoutedEventArgs e)
        {
            cb_PWM_POL();
        }

        private void Cb_PWM_SEL_Click(object sender, RoutedEventArgs e)
        {
            cb_PWM_SEL();
        }

        private void Cb_HYST_Click(object sender, RoutedEventArgs e)
        {
            cb_HYST();
        }
        private void Cb_BW_Click(object sender, RoutedEventArgs e)
        {
            cb_BW();

        }
        private void Cb_USER_ID_Click(object sender, RoutedEventArgs e)
        {
            cb_useid();
        }
        private void Cb_CALFREQ_Click(object sender, RoutedEventArgs e)
        {
            cb_CALFREQ();
        }
        #endregion

        #region 数据合理性判断

        /// <summary>
        /// Has no body; tb_ABZ_TextChanged calls uvw_textchange instead.
        /// </summary>
        private void ABZ_textchange()
        {
        }
        /// <summary>
        /// Checks tb_UVW against the range for the mode shown in tb_UorA and stores it in that
        /// mode's resolution field. It zeroes the other two fields, so only the active mode's field
        /// is nonzero.
        /// </summary>
        private void uvw_textchange()
        {
            if (!string.IsNullOrEmpty(tb_UVW.Text))                         //不为空判断
            {
                int uvw_in;
                // Text that is not a number becomes 0, which fails every range check below.
                if (!int.TryParse(tb_UVW.Text, out uvw_in))
                    uvw_in = 0;
                if (tb_UorA.Text == "UVW 极对数(1~16)")
                {
                    if (uvw_in > 0 && uvw_in <= 16)
                    {
                        UVW_RES = Convert.ToUInt16(tb_UVW.Text);
                    }
                    else
                    {
                        // Setting "1" raises TextChanged again, but the handlers skip
                        // one-character text, so this does not recurse. UVW_RES keeps its old
                        // value until the next validation.
                        tb_UVW.Text = "1";
                        MessageBox.Show("请设置UVW极对数为1~16！", "错误");
                        return; 
                    }

                    ABZ_RES = 0;
                    ABZ1_RES = 0;

                }
                else if (tb_UorA.Text == "-A-B(1~1024)")
                {
                    if (uvw_in > 0 && uvw_in <= 1024)
                    {
                        ABZ1_RES = Convert.ToUInt16(tb_UVW.Text);
                    }
                    else
                    {
                        tb_UVW.Text = "1";
                        MessageBox.Show("请设置-A-B-Z分辨率为1~1024！", "错误");
                        return;
                    }
                    UVW_RES = 0;

                    ABZ_RES = 0;
                }
                else if (tb_UorA.Text == "AB(1~1024)")
                {
                    if (uvw_in > 0 && uvw_in <= 1024)
                    {
                        ABZ_RES = Convert.ToUInt16(tb_UVW.Text);
                    }
                    else
                    {
                        tb_UVW.Text = "1";
                        MessageBox.Show("请设置ABZ分辨率为1~1024！", "错误");
                        return;
                    }
                    UVW_RES = 0;
                    ABZ1_RES = 0;

                }
                else
                {
                    // Any other mode text is treated like AB mode.
                    if (uvw_in > 0 && uvw_in <= 1024)
                    {
                        ABZ_RES = Convert.ToUInt16(tb_UVW.Text);
                    }
                    else
                    {
                        tb_UVW.Text = "1";
                        MessageBox.Show("请设置ABZ分辨率为1~1024！", "错误");
                        return;
                    }
                    UVW_RES = 0;
                    ABZ1_RES = 0;
                }
            }
            else
            {
                tb_UVW.Text = "1";
                MessageBox.Show("该项不得为空！\n\r您可以选择不勾选此项目!", "错误");
            }
        }
        /// <summary>
        /// Checks that tb_zero_of holds a number in the open range (-360, 360). Otherwise it resets
        /// the box to "0" with a message.
        /// </summary>
        private void zero_of_textchange()
        {
            if (!string.IsNullOrEmpty(tb_zero_of.Text))                         //不为空判断
            {
                // TryParse writes straight into ZERO_POS_Offset, so an out-of-range value such as
                // 400 stays stored there even after the text resets to "0".
                if (double.TryParse(tb_zero_of.Text, out ZERO_POS_Offset) == true)
                {
                    // The limits are exclusive: -360 and 360 are rejected. Data_Deal later adds
                    // 360 to negative values, so -359.9 becomes 0.1.
                    if (ZERO_POS_Offset > -360 && ZERO_POS_Offset < 360)
                        ZERO_POS_Offset = Convert.ToDouble(tb_zero_of.Text);
                    else
                    {
                        tb_zero_of.Text = "0";
                        MessageBox.Show("请设置零点偏移量大于-360°，小于360°！", "错误");
                    }
                }
                else
                {
                    tb_zero_of.Text = "0";
                    MessageBox.Show("请设置零点偏移量大于-360°，小于360°！", "错误");
                }
            }
            else
            {
                tb_zero_of.Text = "0";
                MessageBox.Show("该项不得为空！\n\r您可以选择不勾选此项目!", "错误");
            }
        }
        /// <summary>
        /// Accepts user numbers 0..255 into tUSER_ID. Non-numeric text becomes -1, so it fails the
        /// range check.
        /// </summary>
        private void user_id_textchange()
        {
            if (!string.IsNullOrEmpty(tb_USERID.Text))                         //不为空判断
            {
                int UserId_in;
                if (!int.TryParse(tb_USERID.Text, out UserId_in))
                    UserId_in = -1;

                if (UserId_in >= 0 && UserId_in < 256)
                {
                    tUSER_ID = Convert.ToUInt16(tb_USERID.Text);
                }
                else
                {
                    // tb_USERID_TextChanged has no length guard, so this reset re-enters
                    // user_id_textchange once with "0", which passes.
                    tb_USERID.Text = "0";
                    MessageBox.Show("请设置用户编号为0~255！", "错误");
                }
            }
            else
            {
                tb_USERID.Text = "0";
                MessageBox.Show("该项不得为空！\n\r您可以选择不勾选此项目!", "错误");
            }
        }

        #endregion
        /// <summary>
        /// Validates tb_UVW the same way tb_UVW_TextChanged does.
        /// </summary>
        private void tb_ABZ_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tb_UVW.Text.Length > 1)
            {
                uvw_textchange();
            }
        }

        private void tb_UVW_TextChanged(object sender, TextChangedEventArgs e)
        {
            // One-character text is skipped, so a single digit such as "5" is not checked while
            // typing; btn_write_Click checks it again before writing.
            if (tb_UVW.Text.Length > 1)
            {
                uvw_textchange();
            }
        }

        private void tb_zero_of_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tb_zero_of.Text.Length > 1)
            {
                zero_of_textchange();
            }
        }

        /// <summary>
        /// Leaving the box with the mouse gives the offset a second check.
        /// </summary>
        private void tb_zero_of_MouseLeave(object sender, MouseEventArgs e)
        {
            if (tb_zero_of.Text.Length > 1)
            {
                zero_of_textchange();
            }
        }

        private void tb_USERID_TextChanged(object sender, TextChangedEventArgs e)
        {
            user_id_textchange();
        }



        #region UorA
        /// <summary>
        /// Both tb_UorA events call cb_UorA.
        /// </summary>
        private void tb_UorA_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cb_UorA();

        }

        private void tb_UorA_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            cb_UorA();
        }
        #endregion

        /// <summary>
        /// Writes every slot Data_Deal enabled, then the zero offset, then starts a read-back. If
        /// nothing is enabled or an option text is unknown, it reports an error instead.
        /// </summary>
        private void PowerOn_Readcheck()
        {
            int CC = 0;
            int yy = 0;
            GUI_RecText("芯片写入数据...", true);

            // Clears all 16 entries; Data_Deal sets again only those for checked options.
            for (CC = 0; CC < 16; CC++)
            {
                Flag_DataCheck[CC] = false;
            }

            if (ComPort.IsOpen == true)
            {
                // The try block is the only statement of this if, and the else further down pairs
                // with this if.
                if (Data_Deal() == 1)
                    try                                                                   //捕获本次异常错误
                    {
                        for (yy = 0; yy < 10; yy++)
                        {
                            if (SEND_DATA_EN[yy] == true)
                            {
                                // SEND_ADDR_HEX and SEND_DATA_HEX share the slot index. Each write
                                // is followed by a 100 ms pause and a progress dot.
                                Send("$C,S,W,6816," + SEND_ADDR_HEX[yy] + "," + SEND_DATA_HEX[yy] + "#");
                                System.Threading.Thread.Sleep(100);
                                GUI_RecText(".", true);
                            }


                        }
                        // Flag_DataCheck[5] is set when Cb_Zdeg was checked. Hex_Zero is only
                        // formatted into slot 6 here, after the loop has already sent slot 6 as
                        // "0000".
                        if (Flag_DataCheck[5] == true)
                        {
                            SEND_DATA_HEX[6] = String.Format("{0:X4}", Hex_Zero);
                            Send("$Z,E,R,6816,FFFF," + SEND_DATA_HEX[6] + "#");
                            System.Threading.Thread.Sleep(200);
                            GUI_RecText(".", true);
                        }

                        // After the writes, these flags and Read_Count 2 make the next
                        // Vo_Read_ChipData a check read. btn_Read_Click uses Read_Count 0 instead.
                        System.Threading.Thread.Sleep(300);     //写寄存器延时
                        Flag_SELAngle = false;
                        Flag_Reg = false;
                        Flag_SETview = true;                    //读取寄存器数据开启命令
                        Flag_Check = true;
                        Read_Count = 2;
                        Vo_Read_ChipData();
                    }
                    catch (System.Exception)                                      //当异常时，返回异常信息，没捕获到异常的不会返回
                    {
                        MessageBox.Show("数据发送异常！", "错误");
                        return;
                    }
                else
                {
                    GUI_RecText("\n烧录参数配置异常！\n请确认烧录参数配置！", true);
                    // In the mode chosen by Flag_MDorAU, a bad configuration also marks result 2
                    // and powers the chip off.
                    if (Flag_MDorAU == true)
                    {
                        Btn_rResultChoose(2);
                        power_off();
                    }
                    MessageBox.Show("   烧录参数配置异常！\n\n   请确认烧录参数配置！", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("串口未连接！", "错误");

            }
        }

        /// <summary>
        /// 芯片数据写入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_write_Click(object sender, RoutedEventArgs e)
        {
            // Each validation runs twice. If the first pass resets a box to its default, the
            // handlers skip the one-character default, so only the second pass stores it (for
            // example, "1" into the active resolution field).
            Flag_Reg = false;
            uvw_textchange();
            zero_of_textchange();

            uvw_textchange();
            zero_of_textchange();
            Btn_rResultChoose(0);
            GUI_RecText("\n", false);

            // With Flag_MDorAU set, this only powers on and disables every button except
            // btn_write. Otherwise it writes at once through PowerOn_Readcheck.
            if (Flag_MDorAU == true)
            {

               
                 power_on();
                    Button_ALLisfalse();
                    btn_write.IsEnabled = true;
                GUI_RecText("\n", true);

            }
            else
                PowerOn_Readcheck();
        }


        private void AvailableComCbobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {





        }

        #region 键盘快捷键

        /// <summary>
        /// Ctrl+S (either Ctrl key) calls SaveNew.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && Keyboard.IsKeyDown(Key.S))
            {
                SaveNew();

            }
        }

        /// <summary>
        /// Marking a key handled here keeps it from reaching the text box.
        /// </summary>
        private void tb_zero_of_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any key with Shift held is blocked, which also blocks the symbols on the digit row.
            var HasShiftKey = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            if (HasShiftKey)//Shift键不能用
            {
                e.Handled = true;
            }
            else
            {
                // Digits, period, decimal point, both minus keys, Left, Right, Delete and
                // Backspace pass; every other key, Tab and Enter included, is blocked.
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                {
                    e.Handled = false;
                }
                else if (e.Key == Key.OemPeriod || e.Key == Key.Decimal || e.Key == Key.Subtract || e.Key == Key.OemMinus)
                {
                    e.Handled = false;
                }
                else if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Delete || e.Key == Key.Back)//方向键和删除键可用
                {
                    e.Handled = false;
                }
                else
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Same filter as tb_zero_of but without period or minus, so only non-negative whole
        /// numbers can be typed.
        /// </summary>
        private void tb_UVW_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var HasShiftKey = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            if (HasShiftKey)//Shift键不能用
            {
                e.Handled = true;
            }
            else
            {
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                {
                    e.Handled = false;
                }

                else if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Delete || e.Key == Key.Back)//方向键和删除键可用
                {
                    e.Handled = false;
                }
                else
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Same digit-only filter as tb_UVW.
        /// </summary>
        private void tb_ABZ_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var HasShiftKey = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            if (HasShiftKey)//Shift键不能用
            {
                e.Handled = true;
            }
            else
            {
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                {
                    e.Handled = false;
                }

                else if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Delete || e.Key == Key.Back)//方向键和删除键可用
                {
                    e.Handled = false;
                }
                else
                    e.Handled = true;
            }
        }


        #endregion

        /// <summary>
        /// Same digit-only filter; user_id_textchange still checks the 0..255 range.
        /// </summary>
        private void tb_USERID_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var HasShiftKey = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            if (HasShiftKey)//Shift键不能用
            {
                e.Handled = true;
            }
            else
            {
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                {
                    e.Handled = false;
                }

                else if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Delete || e.Key == Key.Back)//方向键和删除键可用
                {
                    e.Handled = false;
                }
                else
                    e.Handled = true;
            }
        }

        /// <summary>
        /// DragMove is called only while the left button is down, since it needs a pressed mouse
        /// button.
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void 左侧任务栏_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }



        /// <summary>
        /// Powers the chip off if the port is open, closes the port in every path, then ends the
        /// program.
        /// </summary>
        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            if (ComPort.IsOpen == true)
            {
                try                                                                    //捕获本次异常错误
                {
                    // Sends the power-on pair in reverse order with a 200 ms pause.
                    Send("$R,P,W,0003,0003,0000#");
                    System.Threading.Thread.Sleep(200);
                    Send("$R,P,W,0003,0001,0000#");
                    Button_ALLisfalse();
                    GUI_RecText("\n", false);
                    AddTime_Torectext();
                    GUI_RecText("芯片电源断电！\n", true);
                    BtnPowerIsOpen = false;

                    Flag_Reg = false;
                    var tc = (Color)ColorConverter.ConvertFromString("#FF7F7F7F");
                    LabPower.Content = "电源 关";
                    LabPower.Foreground = new SolidColorBrush(tc);
                    Com_Close();
                }
                catch (System.Exception)                                        //当异常时，返回异常信息，没捕获到异常的不会返回
                {
                    MessageBox.Show("数据 错误！", "错误");

                    Com_Close();

                }
            }
            else
            {
                Com_Close();
            }
            // Shutdown asks the WPF application to close; Environment.Exit(0) then ends the
            // process at once.
            Application.Current.Shutdown();

            System.Environment.Exit(0);
        }

        /// <summary>
        /// Starts a plain chip read (Read_Count 0, Flag_SETview set) and scrolls the log to the
        /// end.
        /// </summary>
        private void btn_Read_Click(object sender, RoutedEventArgs e)
        {
            GUI_RecText("\n", false);
            Flag_SELAngle = false;
            Flag_Reg = false;
            Flag_SETview = true;
            Read_Count = 0;
            Vo_Read_ChipData();
            recScrol.ScrollToBottom();
        }

        private void btn_Cal_EN_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Clears Flag_ReadUpdata 0-11, then sends one read command and waits 200 ms.
        /// </summary>
        private void btn_CAL_READ_Click(object sender, RoutedEventArgs e)
        {
            Flag_Reg = false;
            for (int CC = 0; CC < 12; CC++)
            {
                Flag_ReadUpdata[CC] = false;
            }

            if (ComPort.IsOpen == true)
            {
                try                                                                   //捕获本次异常错误
                {
                    GUI_RecText("\n", false);
                    AddTime_Torectext();
                    Send("$C,S,R,6816,0113,FFFF#");
                    System.Threading.Thread.Sleep(200);


                }
                catch (System.Exception)                                        //当异常时，返回异常信息，没捕获到异常的不会返回
                {
                    MessageBox.Show("数据发送异常！", "错误");
                    return;
                }
            }
            else
            {

                MessageBox.Show("串口未连接！", "错误");
            }
        }

        /// <summary>
        /// Passes a fixed web address to Process.Start.
        /// </summary>
        private void btn_logo_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.sensor-vendor.example/list/169/");
        }
  
        /// <summary>
        /// A double right-click on the power label toggles the register tab. Unlocking needs
        /// FunctionAdd_Password to return true; locking needs nothing.
        /// </summary>
        private void LabPower_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool isOpen = false;
            if (e.ClickCount == 2)
            {
                if (Flag_TabCon == false)
                {
                    isOpen = FunctionAdd_Password("UNLOCK_PASSWORD_PLACEHOLDER");
                    if (isOpen == true)
                    {
                        Register.Visibility = Visibility.Visible;
                        // BeginInvoke queues the tab switch on the dispatcher, so it runs after
                        // the current mouse event has been handled.
                        this.Dispatcher.BeginInvoke(new Action(() => TabCon_6825.SelectedIndex = 1));
                        // While Flag_TabCon is true, btn_Power_Click uses the _CHIPONLY power
                        // functions.
                        Flag_TabCon = true;
                        btn_HVPP0.Visibility = Visibility.Hidden;
                        btn_HVPP3.Visibility = Visibility.Hidden;
                        btn_HVPP7.Visibility = Visibility.Hidden;

                        Keyboard.Focus(tb_addre0);
                    }
                }
                else
                {
                    // Locking hides the register tab, selects tab 0 and turns Flag_TabCon off
                    // again.
                    Register.Visibility = Visibility.Hidden;
                    this.Dispatcher.BeginInvoke(new Action(() => TabCon_6825.SelectedIndex = 0));
                    Flag_TabCon = false;
                }
            }
        }
    }

}
