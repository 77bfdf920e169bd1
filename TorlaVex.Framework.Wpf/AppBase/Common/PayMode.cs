namespace Torlavex.AppBase.Common
{
    /// <summary>
    /// 支付模式
    /// </summary>
    public enum PayMode
    {
        /// <summary>
        /// 扫描二维码支付
        /// </summary>
        Qrcode,

        /// <summary>
        /// 在支付方的购买窗口中支付
        /// </summary>
        Window,
    }
}
