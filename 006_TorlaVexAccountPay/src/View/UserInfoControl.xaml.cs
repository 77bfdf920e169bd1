/*
 * Code-behind for a stateless user control whose constructor only loads the paired XAML content.
 */
using System.Windows.Controls;


namespace TorlaVex.AccountPay.View
{

    /// <summary>
    /// UserInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoControl : UserControl
    {
        public UserInfoControl()
        {
            InitializeComponent();
        }
    }

}
