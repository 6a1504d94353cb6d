/*
 * Backs the chip-debugging page of a WPF window that drives a device over the serial port ComPort.
 * Sixty address/data text-box pairs are laid out as three pages of 20 rows, with index = page × 20
 * + row. Data_Regedit copies them into Reg_sendaddr and Reg_senddata and pads each entry to four
 * characters. The write and read handlers then send one framed command per filled row, 80 ms
 * apart. The same table can be loaded from and saved to tab-separated text through File_Readtxt2,
 * File_Writetxt2 and WriteTofile2, and further handlers send fixed commands, reveal buttons or
 * show help boxes.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Text.RegularExpressions; //2015.6.11 added.
using System.Threading;     //2015.6.11 added.

namespace SerialCom
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region"芯片调试界面内容"
        /// <summary>
        /// Returns 1 when every address and data entry fits in four characters after left-padding
        /// with zeros. Otherwise it shows an error naming the page and row and returns 0. The send
        /// and save paths call it first and act only on 1, so the arrays they read hold the padded
        /// copies. Only length is checked: characters pass through as typed, and an empty box stays
        /// an empty string.
        /// </summary>
        private int Data_Regedit()
        {
            //0.地址数据缓存
            Reg_sendaddr[0] = tb_addre0.Text;
            // The assignments are grouped by row across the three pages, but index i always takes
            // box number i, so their order has no effect on the result.
            Reg_sendaddr[20] = tb_addre20.Text;
            Reg_sendaddr[40] = tb_addre40.Text;
            Reg_sendaddr[1] = tb_addre1.Text;
            Reg_sendaddr[21] = tb_addre21.Text;
            Reg_sendaddr[41] = tb_addre41.Text;
            Reg_sendaddr[2] = tb_addre2.Text;
            Reg_sendaddr[22] = tb_addre22.Text;
            Reg_sendaddr[42] = tb_addre42.Text;
            Reg_sendaddr[3] = tb_addre3.Text;
            Reg_sendaddr[23] = tb_addre23.Text;
            Reg_sendaddr[43] = tb_addre43.Text;
            Reg_sendaddr[4] = tb_addre4.Text;
            Reg_sendaddr[24] = tb_addre24.Text;
            Reg_sendaddr[44] = tb_addre44.Text;
            Reg_sendaddr[5] = tb_addre5.Text;
            Reg_sendaddr[25] = tb_addre25.Text;
            Reg_sendaddr[45] = tb_addre45.Text;
            Reg_sendaddr[6] = tb_addre6.Text;
            Reg_sendaddr[26] = tb_addre26.Text;
            Reg_sendaddr[46] = tb_addre46.Text;
            Reg_sendaddr[7] = tb_addre7.Text;
            Reg_sendaddr[27] = tb_addre27.Text;
            Reg_sendaddr[47] = tb_addre47.Text;
            Reg_sendaddr[8] = tb_addre8.Text;
            Reg_sendaddr[28] = tb_addre28.Text;
            Reg_sendaddr[48] = tb_addre48.Text;
            Reg_sendaddr[9] = tb_addre9.Text;
            Reg_sendaddr[29] = tb_addre29.Text;
            Reg_sendaddr[49] = tb_addre49.Text;
            Reg_sendaddr[10] = tb_addre10.Text;
            Reg_sendaddr[30] = tb_addre30.Text;
            Reg_sendaddr[50] = tb_addre50.Text;
            Reg_sendaddr[11] = tb_addre11.Text;
            Reg_sendaddr[31] = tb_addre31.Text;
            Reg_sendaddr[51] = tb_addre51.Text;
            Reg_sendaddr[12] = tb_addre12.Text;
            Reg_sendaddr[32] = tb_addre32.Text;
            Reg_sendaddr[52] = tb_addre52.Text;
            Reg_sendaddr[13] = tb_addre13.Text;
            Reg_sendaddr[33] = tb_addre33.Text;
            Reg_sendaddr[53] = tb_addre53.Text;
            Reg_sendaddr[14] = tb_addre14.Text;
            Reg_sendaddr[34] = tb_addre34.Text;
            Reg_sendaddr[54] = tb_addre54.Text;
            Reg_sendaddr[15] = tb_addre15.Text;
            Reg_sendaddr[35] = tb_addre35.Text;
            Reg_sendaddr[55] = tb_addre55.Text;
            Reg_sendaddr[16] = tb_addre16.Text;
            Reg_sendaddr[36] = tb_addre36.Text;
            Reg_sendaddr[56] = tb_addre56.Text;
            Reg_sendaddr[17] = tb_addre17.Text;
            Reg_sendaddr[37] = tb_addre37.Text;
            Reg_sendaddr[57] = tb_addre57.Text;
            Reg_sendaddr[18] = tb_addre18.Text;
            Reg_sendaddr[38] = tb_addre38.Text;
            Reg_sendaddr[58] = tb_addre58.Text;
            Reg_sendaddr[19] = tb_addre19.Text;
            Reg_sendaddr[39] = tb_addre39.Text;
            Reg_sendaddr[59] = tb_addre59.Text;
            //0.5.地址显示数据处理
            for (int i = 0; i < 60; i++)
            {
                // Padding example: "A" becomes "000A", "1F" becomes "001F" and "123" becomes
                // "0123". A four-character entry and an empty entry are left unchanged, so the
                // senders can still tell an empty row by "".
                if (Reg_sendaddr[i].Length == 1)    Reg_sendaddr[i] = "000" + Reg_sendaddr[i];
                else if (Reg_sendaddr[i].Length == 2)   Reg_sendaddr[i] = "00" + Reg_sendaddr[i];
                else if (Reg_sendaddr[i].Length == 3)   Reg_sendaddr[i] = "0" + Reg_sendaddr[i];
                else { }
                // Anything still longer than four characters is rejected. This check runs in the
                // same pass as the padding, so rows before the bad one are already padded and rows
                // after it are not.
                if (Reg_sendaddr[i].Length > 4)
                {
                    // Index to page and row: i = 5 is reported as page 1, row 6; i = 25 as page 2,
                    // row 6; i = 45 as page 3, row 6.
                    if (i < 20)     MessageBox.Show("第1页第" + (i + 1) + "行输入地址有误！", "错误");
                    else if (i >= 20 && i < 40)     MessageBox.Show("第2页第" + (i - 20 + 1) + "行输入地址有误！", "错误");
                    else                            MessageBox.Show("第3页第" + (i - 40 + 1) + "行输入地址有误！", "错误");
                    // This return happens before the data boxes are copied, so Reg_senddata still
                    // holds whatever an earlier call left in it.
                    return 0;
                }
            }
            //1.数据数据缓存
            Reg_senddata[0] = tb_dat0.Text;
            // The data copy follows the same index layout as the addresses, so Reg_senddata[i]
            // pairs with Reg_sendaddr[i].
            Reg_senddata[20] = tb_dat20.Text;
            Reg_senddata[40] = tb_dat40.Text;
            Reg_senddata[1] = tb_dat1.Text;
            Reg_senddata[21] = tb_dat21.Text;
            Reg_senddata[41] = tb_dat41.Text;
            Reg_senddata[2] = tb_dat2.Text;
            Reg_senddata[22] = tb_dat22.Text;
            Reg_senddata[42] = tb_dat42.Text;
            Reg_senddata[3] = tb_dat3.Text;
            Reg_senddata[23] = tb_dat23.Text;
            Reg_senddata[43] = tb_dat43.Text;
            Reg_senddata[4] = tb_dat4.Text;
            Reg_senddata[24] = tb_dat24.Text;
            Reg_senddata[44] = tb_dat44.Text;
            Reg_senddata[5] = tb_dat5.Text;
            Reg_senddata[25] = tb_dat25.Text;
            Reg_senddata[45] = tb_dat45.Text;
            Reg_senddata[6] = tb_dat6.Text;
            Reg_senddata[26] = tb_dat26.Text;
            Reg_senddata[46] = tb_dat46.Text;
            Reg_senddata[7] = tb_dat7.Text;
            Reg_senddata[27] = tb_dat27.Text;
            Reg_senddata[47] = tb_dat47.Text;
            Reg_senddata[8] = tb_dat8.Text;
            Reg_senddata[28] = tb_dat28.Text;
            Reg_senddata[48] = tb_dat48.Text;
            Reg_senddata[9] = tb_dat9.Text;
            Reg_senddata[29] = tb_dat29.Text;
            Reg_senddata[49] = tb_dat49.Text;
            Reg_senddata[10] = tb_dat10.Text;
            Reg_senddata[30] = tb_dat30.Text;
            Reg_senddata[50] = tb_dat50.Text;
            Reg_senddata[11] = tb_dat11.Text;
            Reg_senddata[31] = tb_dat31.Text;
            Reg_senddata[51] = tb_dat51.Text;
            Reg_senddata[12] = tb_dat12.Text;
            Reg_senddata[32] = tb_dat32.Text;
            Reg_senddata[52] = tb_dat52.Text;
            Reg_senddata[13] = tb_dat13.Text;
            Reg_senddata[33] = tb_dat33.Text;
            Reg_senddata[53] = tb_dat53.Text;
            Reg_senddata[14] = tb_dat14.Text;
            Reg_senddata[34] = tb_dat34.Text;
            Reg_senddata[54] = tb_dat54.Text;
            Reg_senddata[15] = tb_dat15.Text;
            Reg_senddata[35] = tb_dat35.Text;
            Reg_senddata[55] = tb_dat55.Text;
            Reg_senddata[16] = tb_dat16.Text;
            Reg_senddata[36] = tb_dat36.Text;
            Reg_senddata[56] = tb_dat56.Text;
            Reg_senddata[17] = tb_dat17.Text;
            Reg_senddata[37] = tb_dat37.Text;
            Reg_senddata[57] = tb_dat57.Text;
            Reg_senddata[18] = tb_dat18.Text;
            Reg_senddata[38] = tb_dat38.Text;
            Reg_senddata[58] = tb_dat58.Text;
            Reg_senddata[19] = tb_dat19.Text;
            Reg_senddata[39] = tb_dat39.Text;
            Reg_senddata[59] = tb_dat59.Text;
            //0.5.数据显示数据处理
            for (int i = 0; i < 60; i++)
            {
                // Same padding rule as the addresses, e.g. "5" becomes "0005" and "B3" becomes
                // "00B3".
                if (Reg_senddata[i].Length == 1)    Reg_senddata[i] = "000" + Reg_senddata[i];
                else if (Reg_senddata[i].Length == 2)   Reg_senddata[i] = "00" + Reg_senddata[i];
                else if (Reg_senddata[i].Length == 3)   Reg_senddata[i] = "0" + Reg_senddata[i];
                else { }
                if (Reg_senddata[i].Length > 4)
                {
                    // Uses the same page/row arithmetic as the address check, with the message
                    // naming the data column instead.
                    if (i < 20)     MessageBox.Show("第1页第" + (i + 1) + "行输入数据有误！", "错误");
                    else if (i >= 20 && i < 40)     MessageBox.Show("第2页第" + (i - 20 + 1) + "行输入数据有误！", "错误");
                    else                            MessageBox.Show("第3页第" + (i - 40 + 1) + "行输入数据有误！", "错误");
                    return 0;
                }
            }
            // Reached only when all 120 entries are empty or exactly four characters after
            // padding.
            return 1;
        }
        /// <summary>
        /// Writes every filled row of the table to the device. Flag_Reg is set before the port
        /// check, so it becomes true even when the port is closed and nothing is sent.
        /// </summary>
        private void btn_SPI_W_Click(object sender, RoutedEventArgs e)
        {
            //1.0.设置标志位，以区分接收数据来自哪个按键发送
            Flag_Reg = true;
            // The port is checked before the boxes are read, so with a closed port no validation
            // messages appear and only the port error is shown.
            if (ComPort.IsOpen)
            {
                //1.1数据保存
                if (Data_Regedit() == 1)
                {
                    //1.2发送数据
                    try
                    {
                        // Rows go out in index order 0 to 59: page 1 from top to bottom, then page
                        // 2, then page 3.
                        for (int i = 0; i < 60; i++)
                    {
                        // A row is sent only when both its address and its data are non-empty. A
                        // row with just one of the two filled is skipped without a message.
                        if (Reg_sendaddr[i] != "" && Reg_senddata[i] != "")
                        {
                            // Frame example: an address box holding "9" and a data box holding
                            // "B3" are padded by Data_Regedit and sent as
                            // "$C,S,W,6816,0009,00B3#".
                            Send("$C,S,W,6816," + Reg_sendaddr[i] + "," + Reg_senddata[i] + "#");
                            // Thread.Sleep holds the calling thread, so a table with all 60 rows
                            // filled keeps it busy for about 60 × 80 ms = 4.8 s.
                            Thread.Sleep(80);      //2015.7.17 发送间隔80ms。
                        }
                    }
                }
                    catch (Exception)
                    {
                        // An exception from Send ends the loop at that row. Rows already sent
                        // before the failure stay sent.
                        MessageBox.Show("发送数据时发生错误！","错误提示");
                    }
                }
            }
            else
            {
                MessageBox.Show("串口未打开！", "错误提示");
            }
        }


        /// <summary>
        /// Read counterpart of btn_SPI_W_Click: for each row with a non-empty address it sends a
        /// read frame whose data field is the fixed "FFFF". Data_Regedit still validates the data
        /// column, so an over-long data entry blocks the reads as well.
        /// </summary>
        private void btn_SPI_R_Click(object sender, RoutedEventArgs e)
        {
            //0.设置标志位，以区分接收数据来自哪个按键发送
            Flag_Reg = true;
            if (ComPort.IsOpen)
            {
                //1.1数据保存
                if (Data_Regedit() == 1)
                {
                    //1.2发送数据
                    try
                    {
                        for (int i = 0; i < 60; i++)
                    {
                        // Only the address decides whether a row is sent. For example, an address
                        // "3A" goes out as "$C,S,R,6816,003A,FFFF#", whatever its data box holds.
                        if (Reg_sendaddr[i] != "")
                        {
                            Send("$C,S,R,6816," + Reg_sendaddr[i] + ",FFFF#");
                            Thread.Sleep(80);      //2015.7.17 发送间隔80ms。
                        }
                    }
                }
            catch (Exception)
            {
                MessageBox.Show("发送数据时发生错误！", "错误提示");
            }
                }      
            }
            else
            {
                MessageBox.Show("串口未打开！", "错误提示");
            }
}

/// <summary>
/// Sends one fixed power-off command to the device, waits 100 ms and then writes a log line through
/// GUI_RecText. It does not touch Flag_Reg or the table.
/// </summary>
private void btn_HVPPClose_Click(object sender, RoutedEventArgs e)
{
    if (ComPort.IsOpen == true)
    {
        try
        {
            Send("$R,P,W,0003,0003,0000#"); Thread.Sleep(100);      //硬件输出关
            // This log line is written only when Send returned without throwing.
            GUI_RecText("芯片烧录电源关闭！\n", true);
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

/// <summary>
/// Only makes three buttons visible. No command is sent here.
/// </summary>
private void btn_HVPPOpen_Click(object sender, RoutedEventArgs e)
{
    #region//HVPP
    btn_HVPP0.Visibility = Visibility.Visible;
    btn_HVPP3.Visibility = Visibility.Visible;
    btn_HVPP7.Visibility = Visibility.Visible;
    #endregion
}

// TEST_REG
private void sendClearBtn_Click(object sender, RoutedEventArgs e)
{
    // Clears the 60 address boxes and then the 60 data boxes. Reg_sendaddr and Reg_senddata keep
    // their old contents until Data_Regedit runs again.
    tb_addre0.Text = "";
    tb_addre10.Text = "";
    tb_addre20.Text = "";
    tb_addre1.Text = "";
    tb_addre11.Text = "";
    tb_addre21.Text = "";
    tb_addre2.Text = "";
    tb_addre12.Text = "";
    tb_addre22.Text = "";
    tb_addre3.Text = "";
    tb_addre13.Text = "";
    tb_addre23.Text = "";
    tb_addre4.Text = "";
    tb_addre14.Text = "";
    tb_addre24.Text = "";
    tb_addre5.Text = "";
    tb_addre15.Text = "";
    tb_addre25.Text = "";
    tb_addre6.Text = "";
    tb_addre16.Text = "";
    tb_addre26.Text = "";
    tb_addre7.Text = "";
    tb_addre17.Text = "";
    tb_addre27.Text = "";
    tb_addre8.Text = "";
    tb_addre18.Text = "";
    tb_addre28.Text = "";
    tb_addre9.Text = "";
    tb_addre19.Text = "";
    tb_addre29.Text = "";
    tb_addre30.Text = "";
    tb_addre40.Text = "";
    tb_addre50.Text = "";
    tb_addre31.Text = "";
    tb_addre41.Text = "";
    tb_addre51.Text = "";
    tb_addre32.Text = "";
    tb_addre42.Text = "";
    tb_addre52.Text = "";
    tb_addre33.Text = "";
    tb_addre43.Text = "";
    tb_addre53.Text = "";
    tb_addre34.Text = "";
    tb_addre44.Text = "";
    tb_addre54.Text = "";
    tb_addre35.Text = "";
    tb_addre45.Text = "";
    tb_addre55.Text = "";
    tb_addre36.Text = "";
    tb_addre46.Text = "";
    tb_addre56.Text = "";
    tb_addre37.Text = "";
    tb_addre47.Text = "";
    tb_addre57.Text = "";
    tb_addre38.Text = "";
    tb_addre48.Text = "";
    tb_addre58.Text = "";
    tb_addre39.Text = "";
    tb_addre49.Text = "";
    tb_addre59.Text = "";
    //
    tb_dat0.Text = "";
    tb_dat10.Text = "";
    tb_dat20.Text = "";
    tb_dat1.Text = "";
    tb_dat11.Text = "";
    tb_dat21.Text = "";
    tb_dat2.Text = "";
    tb_dat12.Text = "";
    tb_dat22.Text = "";
    tb_dat3.Text = "";
    tb_dat13.Text = "";
    tb_dat23.Text = "";
    tb_dat4.Text = "";
    tb_dat14.Text = "";
    tb_dat24.Text = "";
    tb_dat5.Text = "";
    tb_dat15.Text = "";
    tb_dat25.Text = "";
    tb_dat6.Text = "";
    tb_dat16.Text = "";
    tb_dat26.Text = "";
    tb_dat7.Text = "";
    tb_dat17.Text = "";
    tb_dat27.Text = "";
    tb_dat8.Text = "";
    tb_dat18.Text = "";
    tb_dat28.Text = "";
    tb_dat9.Text = "";
    tb_dat19.Text = "";
    tb_dat29.Text = "";
    tb_dat30.Text = "";
    tb_dat40.Text = "";
    tb_dat50.Text = "";
    tb_dat31.Text = "";
    tb_dat41.Text = "";
    tb_dat51.Text = "";
    tb_dat32.Text = "";
    tb_dat42.Text = "";
    tb_dat52.Text = "";
    tb_dat33.Text = "";
    tb_dat43.Text = "";
    tb_dat53.Text = "";
    tb_dat34.Text = "";
    tb_dat44.Text = "";
    tb_dat54.Text = "";
    tb_dat35.Text = "";
    tb_dat45.Text = "";
    tb_dat55.Text = "";
    tb_dat36.Text = "";
    tb_dat46.Text = "";
    tb_dat56.Text = "";
    tb_dat37.Text = "";
    tb_dat47.Text = "";
    tb_dat57.Text = "";
    tb_dat38.Text = "";
    tb_dat48.Text = "";
    tb_dat58.Text = "";
    tb_dat39.Text = "";
    tb_dat49.Text = "";
    tb_dat59.Text = "";
}
/// <summary>
/// Fills the table from text in the layout that Write_to_file2 produces: a header line, then one
/// "address&lt;TAB&gt;data" line per row for 60 rows. The header words are not checked, so any text
/// with enough fields loads. Fields are copied as they are, and padding and length checks wait
/// until Data_Regedit.
/// </summary>
private void Recfile_read2(string fileText)
{
    // Text of zero or one character counts as empty.
    if (fileText.Length > 1)
    {
        // Turning CRLF into LF first means the split below never leaves a stray "\r" on the end of
        // a data field.
        fileText = Regex.Replace(fileText, "\r\n", "\n");										//2015.6.11 将回车换行符转成回车符。
        // Token layout: [0] is the first header word and [1] the second, then each row's address
        // and data follow in pairs. An empty row saved as "\t\r\n" yields two empty tokens, so
        // positions stay aligned.
        string[] strrec = fileText.Split('\t', '\n');											//2015.6.11 以制表符和换行符为分隔符转为字符串数组。
        // Row 59 uses tokens 120 and 121, so 122 tokens is the minimum. A file saved by
        // Write_to_file2 also ends in an empty token after its last CRLF, and it and any further
        // tokens are ignored.
        if (strrec.Length < 122)
        {
            MessageBox.Show("文件内容格式有误，无法读取！");
            return;
        }
        //0. 文件中的数据大小
        tb_addre0.Text = strrec[2];
        // Row k reads tokens 2+2k and 3+2k; row 30, for example, reads strrec[62] and strrec[63].
        tb_dat0.Text = strrec[3];
        tb_addre1.Text = strrec[4];
        tb_dat1.Text = strrec[5];
        tb_addre2.Text = strrec[6];
        tb_dat2.Text = strrec[7];
        tb_addre3.Text = strrec[8];
        tb_dat3.Text = strrec[9];
        tb_addre4.Text = strrec[10];
        tb_dat4.Text = strrec[11];
        tb_addre5.Text = strrec[12];
        tb_dat5.Text = strrec[13];
        tb_addre6.Text = strrec[14];
        tb_dat6.Text = strrec[15];
        tb_addre7.Text = strrec[16];
        tb_dat7.Text = strrec[17];
        tb_addre8.Text = strrec[18];
        tb_dat8.Text = strrec[19];
        tb_addre9.Text = strrec[20];
        tb_dat9.Text = strrec[21];
        tb_addre10.Text = strrec[22];
        tb_dat10.Text = strrec[23];
        tb_addre11.Text = strrec[24];
        tb_dat11.Text = strrec[25];
        tb_addre12.Text = strrec[26];
        tb_dat12.Text = strrec[27];
        tb_addre13.Text = strrec[28];
        tb_dat13.Text = strrec[29];
        tb_addre14.Text = strrec[30];
        tb_dat14.Text = strrec[31];
        tb_addre15.Text = strrec[32];
        tb_dat15.Text = strrec[33];
        tb_addre16.Text = strrec[34];
        tb_dat16.Text = strrec[35];
        tb_addre17.Text = strrec[36];
        tb_dat17.Text = strrec[37];
        tb_addre18.Text = strrec[38];
        tb_dat18.Text = strrec[39];
        tb_addre19.Text = strrec[40];
        tb_dat19.Text = strrec[41];
        tb_addre20.Text = strrec[42];
        tb_dat20.Text = strrec[43];
        tb_addre21.Text = strrec[44];
        tb_dat21.Text = strrec[45];
        tb_addre22.Text = strrec[46];
        tb_dat22.Text = strrec[47];
        tb_addre23.Text = strrec[48];
        tb_dat23.Text = strrec[49];
        tb_addre24.Text = strrec[50];
        tb_dat24.Text = strrec[51];
        tb_addre25.Text = strrec[52];
        tb_dat25.Text = strrec[53];
        tb_addre26.Text = strrec[54];
        tb_dat26.Text = strrec[55];
        tb_addre27.Text = strrec[56];
        tb_dat27.Text = strrec[57];
        tb_addre28.Text = strrec[58];
        tb_dat28.Text = strrec[59];
        tb_addre29.Text = strrec[60];
        tb_dat29.Text = strrec[61];
        tb_addre30.Text = strrec[62];
        tb_dat30.Text = strrec[63];
        tb_addre31.Text = strrec[64];
        tb_dat31.Text = strrec[65];
        tb_addre32.Text = strrec[66];
        tb_dat32.Text = strrec[67];
        tb_addre33.Text = strrec[68];
        tb_dat33.Text = strrec[69];
        tb_addre34.Text = strrec[70];
        tb_dat34.Text = strrec[71];
        tb_addre35.Text = strrec[72];
        tb_dat35.Text = strrec[73];
        tb_addre36.Text = strrec[74];
        tb_dat36.Text = strrec[75];
        tb_addre37.Text = strrec[76];
        tb_dat37.Text = strrec[77];
        tb_addre38.Text = strrec[78];
        tb_dat38.Text = strrec[79];
        tb_addre39.Text = strrec[80];
        tb_dat39.Text = strrec[81];
        tb_addre40.Text = strrec[82];
        tb_dat40.Text = strrec[83];
        tb_addre41.Text = strrec[84];
        tb_dat41.Text = strrec[85];
        tb_addre42.Text = strrec[86];
        tb_dat42.Text = strrec[87];
        tb_addre43.Text = strrec[88];
        tb_dat43.Text = strrec[89];
        tb_addre44.Text = strrec[90];
        tb_dat44.Text = strrec[91];
        tb_addre45.Text = strrec[92];
        tb_dat45.Text = strrec[93];
        tb_addre46.Text = strrec[94];
        tb_dat46.Text = strrec[95];
        tb_addre47.Text = strrec[96];
        tb_dat47.Text = strrec[97];
        tb_addre48.Text = strrec[98];
        tb_dat48.Text = strrec[99];
        tb_addre49.Text = strrec[100];
        tb_dat49.Text = strrec[101];
        tb_addre50.Text = strrec[102];
        tb_dat50.Text = strrec[103];
        tb_addre51.Text = strrec[104];
        tb_dat51.Text = strrec[105];
        tb_addre52.Text = strrec[106];
        tb_dat52.Text = strrec[107];
        tb_addre53.Text = strrec[108];
        tb_dat53.Text = strrec[109];
        tb_addre54.Text = strrec[110];
        tb_dat54.Text = strrec[111];
        tb_addre55.Text = strrec[112];
        tb_dat55.Text = strrec[113];
        tb_addre56.Text = strrec[114];
        tb_dat56.Text = strrec[115];
        tb_addre57.Text = strrec[116];
        tb_dat57.Text = strrec[117];
        tb_addre58.Text = strrec[118];
        tb_dat58.Text = strrec[119];
        tb_addre59.Text = strrec[120];
        tb_dat59.Text = strrec[121];
    }
    else
    {
        MessageBox.Show("文件内容为空，无法读取！");
    }
}
/// <summary>
/// Lets the user pick a .txt file, reads all of it into File_Readtxt2 and hands it to
/// Recfile_read2. Cancelling the dialog changes nothing.
/// </summary>
private void btn_Register_in_Click(object sender, RoutedEventArgs e)
{
    OpenFileDialog ofdialog = new OpenFileDialog();
    ofdialog.Filter = "TXT文本|*.txt";
    if (ofdialog.ShowDialog() == true)
    {
        try
        {
            File_Readtxt2 = File.ReadAllText(ofdialog.FileName);        //将文件内容读出保存在变量中。
        }
        catch (Exception)
        {
            MessageBox.Show("文件读取失败！", "错误");
            // Returning here skips parsing, so the boxes keep their current values after a read
            // failure.
            return;
        }
        Recfile_read2(File_Readtxt2);                              //处理，显示在界面框中。
    }
}
/// <summary>
/// Builds the save text in File_Writetxt2 from the validated arrays. It writes the header
/// "Address\tData\r\n", then for each of the 60 rows its address, a tab, its data and CRLF. If
/// Data_Regedit returns 0, the string stays empty.
/// </summary>
private void Write_to_file2()
{
    //0.数据保存 save large time
    File_Writetxt2 = "";
    //1.数据读取
    if (Data_Regedit() == 1)
    {
        //2.数据格式处理
        WriteTofile2[0] = "Address";
        // Slots 0 to 3 hold the header. WriteTofile2 needs at least 244 entries, because the loop
        // writes up to slot 4 × 60 + 3 = 243.
        WriteTofile2[1] = "\t";
        WriteTofile2[2] = "Data";
        WriteTofile2[3] = "\r\n";
        // Row i-1 fills slots 4i to 4i+3. For example, i = 1 (row 0) fills slots 4 to 7, and i =
        // 60 (row 59) fills 240 to 243.
        for (int i = 1; i < 60 + 1; i++)
        {
            WriteTofile2[4 * i] = Reg_sendaddr[i - 1];
            WriteTofile2[1 + 4 * i] = "\t";  //以\t分开！因为有些25LC040C中TRIM的前部为0，无法简单的区分数据个数。           
            WriteTofile2[2 + 4 * i] = Reg_senddata[i - 1];
            WriteTofile2[3 + 4 * i] = "\r\n";   //"\r\n" 加入回车换行符以便数据的读入。 注意Regex.Replace中的"\r\n"在此处写成\r\n。
        }
        //3.文件保存格式转化
        foreach (string item in WriteTofile2)
        {
            // The whole array is joined in index order, so the text follows the slot layout above.
            // Empty rows still contribute their tab and CRLF, which keeps Recfile_read2's token
            // positions aligned.
            File_Writetxt2 = File_Writetxt2 + item;            //保存数据在变量File_writetxt中。
        }
    }
}
/// <summary>
/// Builds the text with Write_to_file2 and, when it is non-trivial, asks for a .txt path and writes
/// the text there.
/// </summary>
private void btn_Register_out_Click(object sender, RoutedEventArgs e)
{
    Write_to_file2();
    // The header alone is 14 characters and each row adds at least 3 ("\t\r\n"), so any text from
    // a successful Write_to_file2 is at least 194 characters. Only the empty string left when
    // Data_Regedit returns 0 takes this branch, and this message then follows Data_Regedit's own
    // error.
    if (File_Writetxt2.Length <= 27)
    {
        MessageBox.Show("数据为空，无法保存！");
    }
    else
    {
        SaveFileDialog savedialog = new SaveFileDialog();
        savedialog.Filter = "TXT文本|*.txt";
        if (savedialog.ShowDialog() == true)
        {
            try
            {
                // File.WriteAllText creates the file or replaces an existing one at that path.
                File.WriteAllText(savedialog.FileName, File_Writetxt2);         //保存文件，File_Writetxt2为文件内容。
                MessageBox.Show("保存成功！");
            }
            catch (Exception)
            {
                MessageBox.Show("文件保存失败！", "错误");
            }
        }
    }
}

/// <summary>
/// Sends two fixed register-write frames 80 ms apart. It neither reads the table, nor calls
/// Data_Regedit, nor sets Flag_Reg.
/// </summary>
private void btn_SPI_pro_Click(object sender, RoutedEventArgs e)
{
    if (ComPort.IsOpen)
    {
        try
        {
            // If the first Send throws, the second frame is not sent and the catch below reports
            // the error.
            Send("$C,S,W,6816,0009,00B3#"); Thread.Sleep(80);
            Send("$C,S,W,6816,000A,0005#"); Thread.Sleep(80);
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


//img_help
private void img_info()
{
    // Shows the operating precautions as a warning box. They cover using only the intended
    // programmer and chip, powering the chip off before swapping it, and the order connect, power
    // on, program, power off. They also cover a minimum pull-down on the HVPP pin and a caution
    // against volume production use.
    MessageBox.Show("   请确保您现在连接的是PB009编程器，且预编程芯片型号为MT6816CT，否则此软件将无法正常使用，甚至可能损坏芯片！" +
        "\n\n" + "   每次更换芯片时，请确保芯片电源处于关闭状态，以保证芯片不会因热插拔而损坏，该状态可在软件界面随时更改，并参照编程器蓝色指示灯是否亮起确认其状态！" +
        "\n\n" + "   每一颗被编程的芯片需要严格遵守 “芯片正常接入编程器” → “芯片上电” → “参数编程” → “芯片断电” 的顺序操作，严禁在电源开启的状态下直接换不同的芯片进行编程，否则将对芯片性能造成永久性的损伤！" +
        "\n\n" + "   当芯片HVPP引脚有下拉电阻时，若用此编程器编程需确保接在芯片HVPP端的下拉电阻至少大于20KΩ" +
        "\n\n" + "   手动调试界面进入密码为'123456'，请谨慎进入使用，切记该界面不得用于小批量甚至是批量出货生产！" +
        "\n\n" + "   由于芯片SPI通信协议的特殊性,本套件并未对小批量甚至量产出货生产情况做相关优化,故不建议将本软件及配套编程器套件直接用于小批量甚至量产出货生产！" +
        "\n\n" + "   特殊情况预将本套件用于小批量或量产生产时,请先与我司相关人员协商以确定用于生产的最优方案！" +
        "\n\n", "注意事项！", MessageBoxButton.OK, MessageBoxImage.Warning);
}

private void img_help0_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // The first help icon shows the general precautions. The other icons below show help for one
    // setting each.
    img_info();
}

private void img_help1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for the AB output resolution, which it gives as any value from 1 to 4096 lines.
    MessageBox.Show("   配置芯片AB输出的分辨率，1~4096线任意可配" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "AB分辨率", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for choosing between ABZ and UVW output, with the resolution range for ABZ and the
    // pole-pair range for UVW.
    MessageBox.Show("   配置芯片管脚输出为ABZ/UVW两种信号中的一种" +
        "\n   当配置为ABZ输出时，可设置其AB分辨率为1~1024中的任意线数值" +
        "\n   当配置为UVW输出时，可设置信号极对数1~16中的任意级数" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "输出模式选择", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for resetting the current field angle to 0°. It also notes that the current-angle
    // box is read-only and filled by its own button.
    MessageBox.Show("   将芯片当前检测到的磁场角度值重置为0°" +
        "\n   点击“当前角度”按钮可获取当前磁场角度值，该角度值框为只读" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "零位", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for the zero offset, whose input range it gives as -360 to 360°.
    MessageBox.Show("   将芯片当前检测到的磁场角度值重置为输入框中的设置角度值" +
        "\n   角度值输入范围为-360~360°" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "零位偏置", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for the magnet rotation direction and how it sets the phase order of the ABZ/UVW
    // outputs.
    MessageBox.Show("   选择设置磁铁相对芯片的旋转方向" +
        "\n   该方向的选择会影响ABZ/UVW信号的输出相位" +
        "\n   本产品定义当磁铁在芯片上方，同时从磁铁上方俯视磁铁及芯片" +
        "\n   此时若磁铁逆时针旋转则芯片输出为正向（B在A前）" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "旋转方向", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for the Z pulse width setting.
    MessageBox.Show("   选择配置芯片Z信号的脉冲宽度" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "Z脉冲宽度", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help7_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for aligning the Z pulse edge with 0°, quoting the register bit it maps to.
    MessageBox.Show("   选择配置芯片信号上升沿/下降沿与0°位置对齐" +
        "\n   Z_EDGE = 0x00A[3]" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "Z脉冲边沿与0°关系", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help8_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for which A/B edge the Z pulse aligns to. It notes the result also depends on
    // Z_EDGE and the rotation direction.
    MessageBox.Show("   选择配置芯片Z脉冲边沿与那个A/B的脉冲边沿对齐" +
        "\n   Z_PHASE[1:0] = 0x00B[7:6]" +
        "\n   该配置效果与Z_EDGE及磁铁旋转方向均相关" +
        "\n   需根据实际配置情况调试以确定使用效果" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "Z脉冲与AB的相位关系", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help9_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for the user ID, any value from 0 to 255, which labels the chip without changing
    // its output.
    MessageBox.Show("   可设置0~255之间的任意值作为芯片的标识编号" +
        "\n   USER_ID[7:0] = 0x001[7:0]" +
        "\n   此配置仅做为识别/区分芯片用，不影响芯片实际输出" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "用户编号", MessageBoxButton.OK, MessageBoxImage.Question);
}
private void img_help10_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for selecting which data the PWM output carries, quoting its register bits.
    MessageBox.Show("   选择配置芯片PWM输出信号中包含的数据信息含义" +
        "\n   PWM_SEL[2:0] = 0x00C[2:0]" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "PWM数据选择", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help11_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for the PWM frequency, with two choices: 1000 Hz and 500 Hz.
    MessageBox.Show("   选择配置芯片PWM输出信号的波形频率" +
        "\n   1000Hz/500Hz 两档可选" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "PWM频率", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help12_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for PWM polarity, explaining whether the high or the low time as a share of the
    // period carries the value.
    MessageBox.Show("   选择配置芯片PWM输出信号的极性" +
        "\n   高电平有效:即高电平时间占整个周期时间的百分比为当前有效数据" +
        "\n   低电平有效:即低电平时间占整个周期时间的百分比为当前有效数据" +
        "\n   PWM_POL = 0x00C[3]" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "PWM极性", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help13_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for the bandwidth setting, noting that the default is the slowest response.
    MessageBox.Show("   选择配置芯片的响应速度(带宽)" +
        "\n   默认值响应速度最慢" +
        "\n   目前出厂配置为默认值" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "带宽", MessageBoxButton.OK, MessageBoxImage.Question);
}

private void img_help14_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    // Help text for the hysteresis setting, whose default it gives as 1 LSB.
    MessageBox.Show("   选择配置芯片的磁场滞后效应效果，出厂默认为1LSB" +
        "\n\n" + "   详细定义请查阅本产品规格书,如有异议,请以产品规格书为准！",
        "迟滞", MessageBoxButton.OK, MessageBoxImage.Question);
}
#endregion
    }

}
