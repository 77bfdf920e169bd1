/*
 * Remembers in the program's registry key whether the first start after installing has been handled.
 */
using Microsoft.Win32;
using System;
using TorlaVex.Config;

namespace AudioConverter.Until
{
    /// <summary>
    /// 首次安装标记
    /// </summary>
    public static class StartupManager
    {
        private const string FirstInstallCompletedName = "FirstInstallCompleted";

        /// <summary>
        /// 安装后是否还未处理过首次启动
        /// </summary>
        public static bool IsFirstInstall()
        {
            return Registry.GetValue(AccountConfig.UninstallRegPath, FirstInstallCompletedName, null) == null;
        }

        /// <summary>
        /// 记下首次启动已处理
        /// </summary>
        public static bool MarkFirstInstallCompleted()
        {
            try
            {
                Registry.SetValue(AccountConfig.UninstallRegPath, FirstInstallCompletedName, 1);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
