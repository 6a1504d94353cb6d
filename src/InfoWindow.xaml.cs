/*
 * Password prompt with the box focused on open: OK compares the entry with getVers, overwrites it
 * with the result and closes, and closing any other way leaves getVers unchanged.
 */
using System.Windows;

namespace SerialCom
{
    /// <summary>
    /// 密码输入窗口
    /// </summary>
    public partial class InfoWindow : Window
    {
        // 传入时为调用者所要的密码；确定后密码正确为 "1111"，否则为 ""
        public string getVers;

        public InfoWindow()
        {
            InitializeComponent();
            pwdBox.Focus();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            getVers = pwdBox.Password == getVers ? "1111" : "";
            Close();
        }
    }
}
