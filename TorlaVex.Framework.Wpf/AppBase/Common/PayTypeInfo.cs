/*
 * Immutable pairing of a PayType with the PayMode, QR code or purchase window, used to pay with
 * it.
 */
using Torlavex.Models.App;

namespace Torlavex.AppBase.Common
{
    /// <summary>
    /// 支付方式和它的支付模式
    /// </summary>
    public class PayTypeInfo
    {
        public PayTypeInfo(PayType payType, PayMode payMode)
        {
            PayType = payType;
            PayMode = payMode;
        }

        public PayType PayType { get; }

        public PayMode PayMode { get; }
    }
}
