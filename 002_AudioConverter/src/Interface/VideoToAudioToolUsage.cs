/*
 * Video to audio: the decoder reads the video's audio stream, which is encoded like a conversion.
 */
namespace AudioConverter.Interface
{
    /// <summary>
    /// 视频转音频
    /// </summary>
    public class VideoToAudioToolUsage : FormatConversionToolUsage
    {
    }
}
