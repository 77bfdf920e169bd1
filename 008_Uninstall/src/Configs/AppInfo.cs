/*
 * Describes the installed product that this program removes: its installer product code, where
 * its uninstall entries live in the registry (hive and view), its name and version, and the file
 * name of its main executable. InitializeData reads them from the program's own settings
 * (appSettings in Uninstall.exe.config), which ship with the uninstaller and match its installer.
 * Facts about the running uninstaller itself (its path and folder) come from
 * TorlaVex.AppCommon.AppInfo.
 */
using System;
using System.Configuration;
using Microsoft.Win32;
using TorlaVexUI;

namespace Uninstall.Configs
{
    /// <summary>
    /// 被卸载的产品信息
    /// </summary>
    public class AppInfo
    {
        public static AppInfo Instance => SingleInstanceBuilder<AppInfo>.Get();

        /// <summary>
        /// 安装包的产品代码，卸载信息在 Uninstall\[ProductCode] 下 eg:"{8D3F...}"
        /// </summary>
        public string ProductCode { get; private set; }

        /// <summary>
        /// 卸载信息所在的注册表根键
        /// </summary>
        public RegistryHive RegistryHive { get; private set; }

        /// <summary>
        /// 卸载信息所在的注册表视图（32 位安装包写在 32 位视图中）
        /// </summary>
        public RegistryView RegistryView { get; private set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; private set; }

        /// <summary>
        /// 产品版本号 eg:1.0.0
        /// </summary>
        public string ProductVersion { get; private set; }

        /// <summary>
        /// 主程序文件名 eg:"AudioConverter.exe"
        /// </summary>
        public string AppExeName { get; private set; }

        /// <summary>
        /// 从程序配置读取产品信息
        /// </summary>
        public void InitializeData()
        {
            var settings = ConfigurationManager.AppSettings;
            ProductCode = settings["ProductCode"];
            RegistryHive = (RegistryHive)Enum.Parse(typeof(RegistryHive), settings["RegistryHive"]);
            RegistryView = (RegistryView)Enum.Parse(typeof(RegistryView), settings["RegistryView"]);
            ProductName = settings["ProductName"];
            ProductVersion = settings["ProductVersion"];
            AppExeName = settings["AppExeName"];
        }
    }
}
