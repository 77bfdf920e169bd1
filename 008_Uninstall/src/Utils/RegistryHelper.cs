/*
 * Reads the installed product's entry under the Windows uninstall key and rewrites values of an
 * existing key.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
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
    }
}
