/*
 * Turns starting with Windows on and off through the program's value in the current user's Run key.
 */
using Microsoft.Win32;
using System;
using TorlaVex.Config;

namespace AudioConverter.Until
{
    /// <summary>
    /// 开机自启设置
    /// </summary>
    public static class StartupInitializer
    {
        /// <summary>
        /// Windows runs each value's command in this Run key under HKEY_CURRENT_USER when this user
        /// logs on. Writing the key needs no elevation.
        /// </summary>
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// The assembly path is quoted so that a path with spaces runs as one command.
        /// GetAutoStartupStatus compares with this same text, so if the program is moved, startup
        /// reads as off.
        /// </summary>
        private static string Command => "\"" + typeof(StartupInitializer).Assembly.Location + "\"";

        /// <summary>
        /// 启用或禁用开机自启，成功时返回 true
        /// </summary>
        public static bool SetAutoStartup(bool enabled)
        {
            try
            {
                // CreateSubKey opens the key for writing, and creates it first if it is missing.
                using (var key = Registry.CurrentUser.CreateSubKey(RunKeyPath))
                {
                    if (enabled)
                    {
                        key.SetValue(AccountConfig.AppName, Command);
                    }
                    else
                    {
                        // Passing false makes a missing value no error, so disabling twice still
                        // returns true.
                        key.DeleteValue(AccountConfig.AppName, false);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // A registry failure, such as denied access, gives false instead of throwing.
                return false;
            }
        }

        /// <summary>
        /// 是否已设置为开机启动本程序
        /// </summary>
        public static bool GetAutoStartupStatus()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RunKeyPath))
            {
                // A missing key gives null through ?., and a missing or non-string value gives
                // null too; both read as off. Case is ignored, as in Windows paths.
                return string.Equals(key?.GetValue(AccountConfig.AppName) as string, Command, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
