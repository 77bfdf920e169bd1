/*
 * The export choices MainViewModel.GetSettings hands to a tool. A null sample rate or channel count
 * keeps the source's; a bit rate of 0 or less (the lossless WAV choice) leaves it to the encoder.
 */
using FFmpegCSharp.Codec;

namespace AudioConverter.Model
{
    /// <summary>
    /// 输出设置
    /// </summary>
    public class SaveSettings
    {
        /// <summary>
        /// 比特率（bps）
        /// </summary>
        public int BitRate { get; set; }

        public int? Channels { get; set; }

        public int? SampleRate { get; set; }

        /// <summary>
        /// 输出扩展名（小写，带点），为空时与源文件相同
        /// </summary>
        public string OutPutExtension { get; set; }

        /// <summary>
        /// 哔哩哔哩音频转为输出格式所用的编码器
        /// </summary>
        public string BiliM4sToFormat { get; set; }

        public SegmentationSetting SegmentationSetting { get; set; } = new SegmentationSetting();

        /// <summary>
        /// 压缩比例（%）：输出比特率比所选比特率低这么多
        /// </summary>
        public int CompressionLevel { get; set; }

        public AudioInfoItem AudioInfoID3Item { get; set; }
    }
}
