namespace Torlavex.Models.App
{
    /// <summary>
    /// 支付方式
    /// </summary>
    public enum PayType
    {
        Wechat,
        Alipay,
        /// <summary>
        /// 微软商店内购
        /// </summary>
        MicrosoftPay,
    }
}
