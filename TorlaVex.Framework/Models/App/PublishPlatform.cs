/*
 * Publish channels, with a helper that turns a channel into a name suffix.
 */
namespace Torlavex.Models.App
{
    /// <summary>
    /// 安装包的发布渠道
    /// </summary>
    public enum PublishPlatform
    {
        Official,
        Evritra,
        EvritraIntermodal,
        FenvitorIntermodal,
        LxAccount,
        应用商店,
        微软应用商店,
        Microsoft,
        Q360,
        Q360Dsp,
        So,
        Vivo,
        HuaWei,
        Sogou,
        XiaoMi,
        Thunderbird,
        Mac,
    }

    public static class PublishPlatformEx
    {
        /// <summary>
        /// 渠道后缀，官网渠道为空
        /// </summary>
        public static string GetPaymentSuffix(PublishPlatform platform)
        {
            // Example: Vivo gives "_Vivo" and Official gives an empty string; every other value
            // uses its enum name after an underscore.
            return platform == PublishPlatform.Official ? string.Empty : $"_{platform}";
        }
    }
}
