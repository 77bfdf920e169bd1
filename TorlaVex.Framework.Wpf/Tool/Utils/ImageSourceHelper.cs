/*
 * Turns Base64 text, paths and byte arrays into frozen WPF bitmaps that are fully decoded by the
 * time they are returned.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TorlaVex.Tool.Utils
{
    public static class ImageSourceHelper
    {
        /// <summary>
        /// Base64 编码的图片，无法解码时返回 null
        /// </summary>
        public static ImageSource Base64ToImageSource(string base64)
        {
            // A null or malformed string throws in Convert.FromBase64String, and bad image bytes
            // throw while decoding; both cases end in the null return.
            try
            {
                return BytesToImageSource(Convert.FromBase64String(base64));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 路径（文件或 pack:// 资源）处的图片，无法加载时返回 null
        /// </summary>
        public static ImageSource GetBitImageSource(string path)
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the file is not held open
                // afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                image.EndInit();
                // A frozen image can be used from threads other than the one that created it.
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static ImageSource BytesToImageSource(byte[] bytes)
        {
            // The stream can be disposed on return because OnLoad has read all of it during
            // EndInit; unlike the public methods, this one lets decoding errors propagate.
            using (var stream = new MemoryStream(bytes))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
