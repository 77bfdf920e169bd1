using Torlavex.Models.App;
using System;
using System.IO;

namespace TorlaVex.Config
{
    /// <summary>
    /// 应用的账号与渠道配置
    /// </summary>
    public static class AccountConfig
    {
        /// <summary>
        /// 当前用户的应用数据目录，以目录分隔符结尾 eg:"C:\Users\[用户]\AppData\Roaming\TorlaVex\AudioClips\"
        /// </summary>
        public static string AppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PackageName) + Path.DirectorySeparatorChar;

        /// <summary>
        /// 安装包的发布渠道，默认官网渠道（不赠送免费次数）
        /// </summary>
        public static PublishPlatform PackageChanne { get; set; } = PublishPlatform.Official;

        /// <summary>
        /// 应用数据目录名（相对于 AppData\Roaming） eg:"TorlaVex\AudioClips"
        /// </summary>
        public static string PackageName => Path.Combine("TorlaVex", "AudioClips");

        /// <summary>
        /// 应用名称
        /// </summary>
        public static string AppName => "音频格式转换器";

        /// <summary>
        /// 应用的注册表路径（卸载次数等按渠道记在这里）
        /// </summary>
        public static string UninstallRegPath => @"HKEY_CURRENT_USER\Software\TorlaVex\AudioClips";
    }
}
