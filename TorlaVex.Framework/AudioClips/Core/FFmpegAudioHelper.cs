namespace TorlaVex.AudioClips.Core
{
    /// <summary>
    /// 转换器能打开的文件扩展名（小写，带点）
    /// </summary>
    public class FFmpegAudioHelper
    {
        /// <summary>
        /// 默认支持的音频和视频格式
        /// </summary>
        public string[] SupportedExtensions { get; } =
        {
            ".mp3", ".wav", ".wma", ".ogg", ".flac", ".mp2", ".m4a", ".ac3", ".amr", ".aac",
            ".mp4", ".avi", ".mkv", ".mov", ".flv", ".wmv",
        };

        /// <summary>
        /// 格式实验（FileFormat_251021）B 组额外解锁的格式
        /// </summary>
        public readonly string[] r_unlockExts =
        {
            ".ape", ".opus", ".aiff", ".m4r", ".mka", ".webm", ".3gp", ".mpg", ".ts",
        };

        /// <summary>
        /// 当前可添加的全部格式，由主界面按实验分组设置
        /// </summary>
        public string[] SupportedExtensionsAll { get; set; }

        /// <summary>
        /// 能写入 ID3 标签信息的音频格式
        /// </summary>
        public string[] AudioExtensions { get; } = { ".mp3", ".flac", ".ogg", ".m4a", ".wma", ".wav" };

        /// <summary>
        /// 能转换为 LRC 歌词的字幕格式
        /// </summary>
        public string[] LyricExtensions { get; } = { ".srt", ".ass", ".ssa", ".vtt" };
    }
}
