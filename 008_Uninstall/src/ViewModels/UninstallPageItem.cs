/*
 * Wraps one wizard page control with two flags, IsUninstallProgressPage and Top, both fixed at
 * creation.
 */
using System.Windows.Controls;

namespace Uninstall.ViewModels
{
    public class UninstallPageItem
    {
        /// <summary>
        /// new T() builds the page immediately, so each Create call makes a fresh control.
        /// </summary>
        public static UninstallPageItem Create<T>(bool isUninstallProgressPage = false, bool top = false) where T : Control, new()
        {
            return new UninstallPageItem { Page = new T(), IsUninstallProgressPage = isUninstallProgressPage, Top = top };
        }

        public Control Page { get; private set; }

        public bool IsUninstallProgressPage { get; private set; }

        public bool Top { get; private set; }
    }
}
