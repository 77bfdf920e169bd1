namespace Torlavex.Models.App
{
    /// <summary>
    /// 应用运行的平台
    /// </summary>
    public enum DevicePlatform
    {
        /// <summary>
        /// 微软应用商店版（默认值）
        /// </summary>
        MicrosoftStore,

        /// <summary>
        /// 其它渠道的 Windows 桌面版
        /// </summary>
        Windows,
    }
}
