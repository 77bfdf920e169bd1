/*
 * Format conversion: decodes the source and encodes it into the chosen format and settings.
 */
using AudioConverter.Model;
using FFmpegCSharp.Codec;

namespace AudioConverter.Interface
{
    /// <summary>
    /// 音频格式转换
    /// </summary>
    public class FormatConversionToolUsage : ToolUsageBase
    {
        protected override bool Process(AudioProcessTaskModel model, SaveSettings settings)
        {
            FFmpegAudioEncoder.Encode(model.SourceFilePath, GetOutputFileName(model, settings.OutPutExtension), GetEncodeSettings(settings));
            return true;
        }
    }
}
