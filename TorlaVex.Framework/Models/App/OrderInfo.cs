/*
 * An OrderInfo is passed to BillingService.CreateOrder. PaymentManager then reads Id and PayUrl
 * from the returned order to poll for payment and to draw the QR code.
 */
namespace Torlavex.Models.App
{
    /// <summary>
    /// 订单：客户端填写商品、支付方式、来源和价格，支付服务下单后填写订单号、支付地址和支付状态
    /// </summary>
    public class OrderInfo
    {
        public string Id { get; set; }

        public string GoodsId { get; set; }

        public PayType PayType { get; set; }

        /// <summary>
        /// 下单场景
        /// </summary>
        public string Source { get; set; }

        public decimal? Price { get; set; }

        /// <summary>
        /// 支付地址（二维码内容）
        /// </summary>
        public string PayUrl { get; set; }

        public bool IsPaid { get; set; }
    }
}
