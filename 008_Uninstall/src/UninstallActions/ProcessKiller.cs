/*
 * Removal step: ends every running process whose executable lies in the product's install folder,
 * so that its files can be removed. The uninstaller's own process is left alone.
 */
using System;
using System.Diagnostics;
using System.IO;
using Uninstall.ViewModels;

namespace Uninstall.UninstallActions
{
    public static class ProcessKiller
    {
        public static void Kill(UninstallContext context)
        {
            string installLocation = context?.ProductInfo?.InstallLocation;
            if (string.IsNullOrWhiteSpace(installLocation))
            {
                return;
            }

            string folder = Path.GetFullPath(installLocation).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            int currentId = Process.GetCurrentProcess().Id;
            foreach (var process in Process.GetProcesses())
            {
                try
                {
                    // 无权读取的进程（如系统进程）会抛出异常，跳过即可
                    if (process.Id != currentId && process.MainModule.FileName.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                    {
                        process.Kill();
                        process.WaitForExit(5000);
                    }
                }
                catch
                {
                }
                finally
                {
                    process.Dispose();
                }
            }
        }
    }
}
