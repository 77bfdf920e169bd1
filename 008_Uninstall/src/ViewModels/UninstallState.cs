/*
 * Where the uninstaller stands: nothing started yet, removal running, removal done.
 */
namespace Uninstall.ViewModels
{
    public enum UninstallState
    {
        /// <summary>
        /// 未开始卸载
        /// </summary>
        None,

        /// <summary>
        /// 卸载中
        /// </summary>
        Uninstalling,

        /// <summary>
        /// 已卸载
        /// </summary>
        Uninstalled,
    }
}
