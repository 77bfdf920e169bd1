/*
 * Removal step: runs the product's own uninstall command (the quiet one when the entry has it)
 * and waits for it, then deletes the product's desktop and Start menu shortcuts and what is left
 * of its install folder.
 */
using System.IO;
using Uninstall.Utils;
using Uninstall.ViewModels;

namespace Uninstall.UninstallActions
{
    public static class Uninstaller
    {
        public static void Uninstall(UninstallContext context)
        {
            var productInfo = context?.ProductInfo;
            if (productInfo == null)
            {
                return;
            }

            string command = string.IsNullOrWhiteSpace(productInfo.QuietUninstallString) ? productInfo.UninstallString : productInfo.QuietUninstallString;
            if (!string.IsNullOrWhiteSpace(command))
            {
                SplitCommand(command, out string program, out string args);
                ProcessHelper.TryRun(program, args, true);
            }

            if (!string.IsNullOrWhiteSpace(productInfo.DisplayName))
            {
                ShortcutHelper.TryDeleteDesktopShortcut(productInfo.DisplayName);
                ShortcutHelper.TryDeleteStartMenuShortcut(productInfo.DisplayName, productInfo.DisplayName);
            }

            try
            {
                if (!string.IsNullOrWhiteSpace(productInfo.InstallLocation) && Directory.Exists(productInfo.InstallLocation))
                {
                    Directory.Delete(productInfo.InstallLocation, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 拆分命令行为程序和参数：程序路径可带引号 eg:"\"C:\A\uninst.exe\" /S" 或 "MsiExec.exe /X{...}"
        /// </summary>
        private static void SplitCommand(string command, out string program, out string args)
        {
            command = command.Trim();
            int end = command.StartsWith("\"") ? command.IndexOf('"', 1) : command.IndexOf(' ');
            if (end < 0)
            {
                program = command.Trim('"');
                args = string.Empty;
                return;
            }
            program = command.Substring(0, end).Trim('"');
            args = command.Substring(end + 1).Trim();
        }
    }
}
