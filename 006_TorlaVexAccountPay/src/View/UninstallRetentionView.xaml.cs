/*
 * The uninstall retention window that PayHelper.ShowUninstallRetention opens. Its code-behind only
 * loads the XAML, and UninstallRetentionViewModel supplies the data and the three closing commands.
 */
using System.Windows;

namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// UninstallRetentionView.xaml 的交互逻辑
    /// </summary>
    public partial class UninstallRetentionView : Window
    {
        public UninstallRetentionView()
        {
            InitializeComponent();
        }
    }
}
