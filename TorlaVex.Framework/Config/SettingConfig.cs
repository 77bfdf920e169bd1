/*
 * Reads and writes single settings in a JSON file, re-reading the file on every access.
 */
using Newtonsoft.Json.Linq;
using System.IO;

namespace TorlaVex.Config
{
    /// <summary>
    /// 应用设置，保存在应用数据目录的 Setting.json 中
    /// </summary>
    public static class SettingConfig
    {
        private static string FilePath => Path.Combine(AccountConfig.AppDataPath, "Setting.json");

        /// <summary>
        /// 非 VIP 用户已使用的免费转换次数
        /// </summary>
        public static int ConvertTimes
        {
            // A missing file or a missing key both give 0.
            get => Read()[nameof(ConvertTimes)]?.Value<int>() ?? 0;
            set
            {
                // The whole object is read and written back, so other keys in the file are kept;
                // the directory is created first in case the file has never been written.
                var settings = Read();
                settings[nameof(ConvertTimes)] = value;
                Directory.CreateDirectory(AccountConfig.AppDataPath);
                File.WriteAllText(FilePath, settings.ToString());
            }
        }

        private static JObject Read()
        {
            return File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        }
    }
}
