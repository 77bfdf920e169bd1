/*
 * ID3 tags: writes a copy of the source, in its own format and bit rate, with the entered title,
 * artist, album, year and genre.
 */
using AudioConverter.Model;
using FFmpegCSharp.Codec;

namespace AudioConverter.Interface
{
    /// <summary>
    /// 音频 ID3 标签
    /// </summary>
    public class AudioID3ToolUsage : ToolUsageBase
    {
        protected override bool Process(AudioProcessTaskModel model, SaveSettings settings)
        {
            using (var decoder = new FFmpegAudioDecoder(model.SourceFilePath))
            {
                var encodeSettings = new FFmpegAudioEncodeSettings { BitRate = decoder.BitRate > 0 ? decoder.BitRate : (long?)null };
                FFmpegAudioEncoder.Encode(decoder, encodeSettings, GetOutputFileName(model, null), null, settings.AudioInfoID3Item);
            }
            return true;
        }
    }
}
