/*
 * Wizard page shown while the product is removed, with the progress of UninstallProgressVm.
 */
using System.Windows.Controls;

namespace Uninstall.Pages
{
    public partial class UninstallPage : UserControl
    {
        public UninstallPage()
        {
            InitializeComponent();
        }
    }
}
