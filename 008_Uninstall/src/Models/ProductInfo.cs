/*
 * The installed product as its entry under the Windows uninstall key describes it.
 */
namespace Uninstall.Models
{
    public class ProductInfo
    {
        /// <summary>
        /// 显示名称，也是快捷方式的名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 安装目录
        /// </summary>
        public string InstallLocation { get; set; }

        /// <summary>
        /// 卸载命令
        /// </summary>
        public string UninstallString { get; set; }

        /// <summary>
        /// 静默卸载命令
        /// </summary>
        public string QuietUninstallString { get; set; }
    }
}
