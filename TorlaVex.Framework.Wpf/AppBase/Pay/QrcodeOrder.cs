/*
 * An immutable pair returned by PaymentManager.CreateQrcodeOrderAsync: the order the billing
 * service created and the QR code image built from its PayUrl.
 */
using System.Windows.Media;
using Torlavex.Models.App;

namespace Torlavex.AppBase.Pay
{
    /// <summary>
    /// 扫码支付订单和它的支付二维码
    /// </summary>
    public class QrcodeOrder
    {
        public QrcodeOrder(OrderInfo order, ImageSource qrcodeImage)
        {
            Order = order;
            QrcodeImage = qrcodeImage;
        }

        public OrderInfo Order { get; }

        public ImageSource QrcodeImage { get; }
    }
}
