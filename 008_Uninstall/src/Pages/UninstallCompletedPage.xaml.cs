/*
 * Last wizard page: tells that the product was removed and closes the uninstaller.
 */
using System.Windows.Controls;

namespace Uninstall.Pages
{
    public partial class UninstallCompletedPage : UserControl
    {
        public UninstallCompletedPage()
        {
            InitializeComponent();
        }
    }
}
