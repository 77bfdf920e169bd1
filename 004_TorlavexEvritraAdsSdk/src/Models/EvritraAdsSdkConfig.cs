using Torlavex.EvritraAdsSdk.Native;

namespace Torlavex.EvritraAdsSdk.Models
{
    /// <summary>
    /// 联盟广告SDK配置
    /// </summary>
    public class EvritraAdsSdkConfig
    {
        /// <summary>
        /// 初始化ID
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// 初始化Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 默认广告位Id
        /// </summary>
        public string DefaultPosId { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadPath { get; set; } = string.Empty;
    }
}
