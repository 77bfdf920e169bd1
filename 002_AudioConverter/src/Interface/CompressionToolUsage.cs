/*
 * Compression: encodes at a bit rate lower by CompressionLevel percent than the chosen one (the
 * source's when the format has no bit rate choice).
 */
using AudioConverter.Model;
using FFmpegCSharp.Codec;

namespace AudioConverter.Interface
{
    /// <summary>
    /// 音频压缩
    /// </summary>
    public class CompressionToolUsage : ToolUsageBase
    {
        protected override bool Process(AudioProcessTaskModel model, SaveSettings settings)
        {
            using (var decoder = new FFmpegAudioDecoder(model.SourceFilePath))
            {
                var encodeSettings = GetEncodeSettings(settings);
                long bitRate = encodeSettings.BitRate ?? decoder.BitRate;
                encodeSettings.BitRate = bitRate * (100 - settings.CompressionLevel) / 100;
                FFmpegAudioEncoder.Encode(decoder, encodeSettings, GetOutputFileName(model, settings.OutPutExtension));
            }
            return true;
        }
    }
}
