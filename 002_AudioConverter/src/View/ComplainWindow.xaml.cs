/*
 * A plain window with a note and a close button.
 */
using System.Windows;

namespace AudioConverter.View
{
    /// <summary>
    /// ComplainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ComplainWindow : Window
    {
        public ComplainWindow()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
