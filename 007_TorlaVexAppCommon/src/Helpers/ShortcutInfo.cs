/*
 * Plain settable data describing one shortcut file: where it is written, what it points at, and
 * its working directory, icon and description, all as strings.
 */
namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 快捷方式信息
    /// </summary>
    public class ShortcutInfo
    {
        /// <summary>
        /// 快捷方式文件路径(.lnk/.url)
        /// </summary>
        public string ShortcutPath { get; set; }

        public string TargetPath { get; set; }

        public string WorkingDirectory { get; set; }

        public string IconLocation { get; set; }

        public string Description { get; set; }
    }
}
