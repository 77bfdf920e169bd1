/*
 * The uninstall-reason survey shown in the MainWindow dialog container; UninstallInfomatVM holds the reasons.
 */
using System.Windows.Controls;

namespace Uninstall.Pages
{
    public partial class UninstallInform : UserControl
    {
        public UninstallInform()
        {
            InitializeComponent();
        }
    }
}
