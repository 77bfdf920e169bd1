/*
 * Segmentation: keeps the source between the chosen begin and end through a cut stream.
 */
using AudioConverter.Model;
using FFmpegCSharp.Codec;
using FFmpegCSharp.Streams;

namespace AudioConverter.Interface
{
    /// <summary>
    /// 音频分割
    /// </summary>
    public class SegmentationToolUsage : ToolUsageBase
    {
        protected override bool Process(AudioProcessTaskModel model, SaveSettings settings)
        {
            var segmentation = settings.SegmentationSetting;
            using (var cut = new FFmpegAudioCutStream(new FFmpegAudioDecodeStream(model.SourceFilePath), segmentation.SelectedBeginTime, segmentation.SelectedEndTime))
            {
                FFmpegAudioEncoder.Encode(cut, GetEncodeSettings(settings), GetOutputFileName(model, settings.OutPutExtension));
            }
            return true;
        }
    }
}
