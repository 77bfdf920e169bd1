/*
 * The exit-time offer window that PayHelper.ShowAppCloseRetention opens. Its code-behind only loads
 * the XAML, and CloseAppVipViewModel supplies the data.
 */
using System.Windows;

namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// CloseAppVipView.xaml 的交互逻辑
    /// </summary>
    public partial class CloseAppVipView : Window
    {
        public CloseAppVipView()
        {
            InitializeComponent();
        }
    }
}
