/*
 * Encodes text as a QR code with medium error correction using QRCoder, renders it as PNG bytes at
 * 8 pixels per module, and converts those bytes to a WPF ImageSource.
 */
using QRCoder;
using System.Windows.Media;
using TorlaVex.Tool.Utils;

namespace Torlavex.AppBase.Helper
{
    public static class QrcodeHelper
    {
        /// <summary>
        /// 把 content 编码成二维码图片
        /// </summary>
        public static ImageSource CreateQrcode(string content)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M))
            {
                return ImageSourceHelper.BytesToImageSource(new PngByteQRCode(data).GetGraphic(8));
            }
        }
    }
}
