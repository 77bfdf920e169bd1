/*
 * Contract for creating shortcuts, either on the desktop from a name and target or at any path
 * from a ShortcutInfo; each Create has a Try form that returns a bool.
 */
namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 创建快捷方式
    /// </summary>
    public interface IShortcutHelper : IHelper
    {
        void CreateToDesktop(string shortcutName, string targetPath, string description = null, string workingDirectory = null, string iconLocation = null);

        bool TryCreateToDesktop(string shortcutName, string targetPath, string description = null, string workingDirectory = null, string iconLocation = null);

        void Create(ShortcutInfo shortcutInfo);

        bool TryCreate(ShortcutInfo shortcutInfo);
    }
}
