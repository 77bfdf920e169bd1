/*
 * The eight tools of the main window; ToolUsageFactory gives one tool usage for each.
 */
namespace AudioConverter.Model
{
    /// <summary>
    /// 功能工具类型
    /// </summary>
    public enum ToolTypeEnum
    {
        /// <summary>
        /// 音频格式转换
        /// </summary>
        AudioCovertFormat,

        /// <summary>
        /// 音频分割
        /// </summary>
        AudioSegmentation,

        /// <summary>
        /// 音频合并
        /// </summary>
        AudioMerge,

        /// <summary>
        /// 音频压缩
        /// </summary>
        AudioCompression,

        /// <summary>
        /// 视频转音频
        /// </summary>
        VideoToAudio,

        /// <summary>
        /// 哔哩哔哩缓存视频的音频
        /// </summary>
        Bilibili,

        /// <summary>
        /// 音频 ID3 标签
        /// </summary>
        AudioID3,

        /// <summary>
        /// 歌词（转 LRC）
        /// </summary>
        Lyric,
    }
}
