/*
 * First wizard page: asks to confirm the uninstall and offers the discount of GetDiscountsPageVm.
 */
using System.Windows.Controls;

namespace Uninstall.Pages
{
    public partial class UninstallConfirmationPage : UserControl
    {
        public UninstallConfirmationPage()
        {
            InitializeComponent();
        }
    }
}
