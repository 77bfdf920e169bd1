using FFmpegCSharp.Streams;
using FFmpeg.AutoGen;
using System.Runtime.CompilerServices;

namespace FFmpegCSharp.Editors.Trans
{
    /// <summary>
    /// 音频操作上下文
    /// Audio operation context
    /// </summary>
    public class AudioTransactionContext
    {
        /// <summary>
        /// 编辑器
        /// editor
        /// </summary>
        public FFmpegAudioEditor Editor { get; }

        public AudioTransactionContext(FFmpegAudioEditor editor)
        {
            Editor = editor;
        }
    }
}
