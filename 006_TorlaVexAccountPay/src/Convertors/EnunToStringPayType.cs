/*
 * Turns a PayType into its display label: the WeChat and Alipay labels for those two values, and a
 * scan-QR label for any other value. The cast throws for null or for a value that isn't a PayType,
 * and converting back isn't supported.
 */
using Torlavex.Models.App;
using System;
using System.Windows.Data;

namespace TorlaVex.AccountPay.Convertors
{
    public class EnunToStringPayType : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PayType type = (PayType)value;
            switch (type)
            {
                case PayType.Wechat:
                    return "微信";
                case PayType.Alipay:
                    return "支付宝";
                default:
                    return "扫描二维码支付";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
