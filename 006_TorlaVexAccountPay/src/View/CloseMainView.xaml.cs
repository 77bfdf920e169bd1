/*
 * The close-main-window offer that PayHelper.ShowAppCloseMainRetention opens. Its code-behind only
 * loads the XAML, and CloseMainViewModel supplies the data.
 */
using System.Windows;

namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// CloseMainView.xaml 的交互逻辑
    /// </summary>
    public partial class CloseMainView : Window
    {
        public CloseMainView()
        {
            InitializeComponent();
        }
    }
}
