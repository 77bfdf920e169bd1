/*
 * Code-behind for a user control that keeps no state; its constructor only loads the content
 * declared in the paired XAML file.
 */
using System.Windows.Controls;
using System.Windows;


namespace TorlaVex.AccountPay.View
{

    /// <summary>
    /// PopUpPromptUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PopUpPromptUserControl : UserControl
    {
        public PopUpPromptUserControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }

}
