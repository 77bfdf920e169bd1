/*
 * Reads the installed product's entry under the Windows uninstall key, rewrites values of an
 * existing key, and counts the uninstalls per channel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using TorlaVex.Config;
using Uninstall.Configs;
using Uninstall.Models;

namespace Uninstall.Utils
{
    public static class RegistryHelper
    {
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// 读取产品的卸载信息，在 AppInfo 的注册表视图中查找；找不到时返回 null
        /// </summary>
        public static ProductInfo GetProductInfo(string productCode, RegistryHive registryHive)
        {
            if (string.IsNullOrWhiteSpace(productCode))
            {
                return null;
            }

            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(registryHive, AppInfo.Instance.RegistryView))
                using (var key = baseKey.OpenSubKey($@"{UninstallKeyPath}\{productCode}"))
                {
                    if (key == null)
                    {
                        return null;
                    }
                    return new ProductInfo
                    {
                        DisplayName = key.GetValue("DisplayName") as string,
                        InstallLocation = key.GetValue("InstallLocation") as string,
                        UninstallString = key.GetValue("UninstallString") as string,
                        QuietUninstallString = key.GetValue("QuietUninstallString") as string,
                    };
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 写入已有键的值；键不存在或写入失败时返回 false
        /// </summary>
        public static bool TrySetValue(string keyPath, Dictionary<string, object> values, RegistryHive registryHive, RegistryView registryView)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(registryHive, registryView))
                using (var key = baseKey.OpenSubKey(keyPath, true))
                {
                    if (key == null)
                    {
                        return false;
                    }
                    foreach (var item in values)
                    {
                        key.SetValue(item.Key, item.Value);
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 统计卸载量（卸载开始时调用）
        /// </summary>
        public static void CountUninstallTimes()
        {
            #region 统计卸载量
            // The counter is a string under a per-channel value name in UninstallRegPath, so "4"
            // becomes "5". A missing value counts from "0", and an unparsable one is left alone.
            // Any exception is swallowed so the count never stops removal.
            try
            {
                string AppRegPath = AccountConfig.UninstallRegPath;
                string key = $"{AccountConfig.PackageChanne}_UninstallTimes";
                string times = (string)Registry.GetValue(AppRegPath, key, "0");
                if (int.TryParse(times, out int time))
                {
                    time++;
                    Registry.SetValue(AppRegPath, key, time.ToString());
                }
            }
            catch (Exception)
            {
            }
            #endregion
        }
    }
}
