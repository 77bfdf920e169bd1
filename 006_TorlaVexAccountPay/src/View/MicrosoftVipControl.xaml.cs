/*
 * The purchase window that ShowVipView opens when the platform is 0. Its code-behind only loads
 * the XAML, and MicrosoftVipViewModel supplies the data.
 */
using HandyControl.Tools.Extension;
using Torlavex.AppBase.Common;
using TorlaVex.AccountPay.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// MicrosoftVipControl.xaml 的交互逻辑
    /// </summary>
    public partial class MicrosoftVipControl : System.Windows.Window
    {
        public MicrosoftVipControl()
        {
            InitializeComponent();
        }
    }
}
