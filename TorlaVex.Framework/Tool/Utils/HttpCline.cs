/*
 * Parses text as a float with the invariant culture, so "1.5" reads the same everywhere; text that
 * does not parse, null included, gives 0.
 */
using System.Globalization;

namespace TorlaVex.Tool.Utils
{
    public static class HttpCline
    {
        /// <summary>
        /// 字符串转 float，无法解析时返回 0
        /// </summary>
        public static float StrToFloat(string value)
        {
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : 0;
        }
    }
}
