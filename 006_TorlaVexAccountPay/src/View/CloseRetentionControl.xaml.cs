/*
 * A window whose code-behind does nothing beyond loading its XAML, so all of its layout and
 * behaviour live in the markup and in whatever sets its DataContext.
 */
using HandyControl.Tools.Extension;
using Torlavex.AppBase;
using Torlavex.AppBase.Common;
using TorlaVex.AccountPay;
using TorlaVex.AccountPay.ViewModel;
using TorlaVex.Config;
using TorlaVexUI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// CloseRetentionControl.xaml 的交互逻辑
    /// </summary>
    public partial class CloseRetentionControl : System.Windows.Window
    {
        public CloseRetentionControl()
        {
            InitializeComponent();
        }
    }
}
