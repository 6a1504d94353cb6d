/*
 * Asks whether to save the parameters as a new file or into an existing one; each button stores
 * its choice in mode and closes, so the caller reads mode afterwards.
 */
using System.Windows;

namespace SerialComWindow
{
    /// <summary>
    /// 选择参数文件的保存方式
    /// </summary>
    public partial class SaveModWindow : Window
    {
        // "new"：保存为新文件；"old"：追加到已有文件；未选择关闭时不设置
        public string mode;

        public SaveModWindow()
        {
            InitializeComponent();
        }

        private void btn_New_Click(object sender, RoutedEventArgs e)
        {
            mode = "new";
            Close();
        }

        private void btn_Old_Click(object sender, RoutedEventArgs e)
        {
            mode = "old";
            Close();
        }
    }
}
