/*
 * Carries the ProductInfo of the product being uninstalled, read and written freely.
 */
using Uninstall.Models;

namespace Uninstall.ViewModels
{
    public class UninstallContext
    {
        public ProductInfo ProductInfo { get; set; }
    }
}
