/*
 * Bilibili: converts the copied audio of a cached video with the ffmpeg command line, through the
 * encoder that the chosen format names for it.
 */
using AudioConverter.Model;

namespace AudioConverter.Interface
{
    /// <summary>
    /// 哔哩哔哩视频音频提取
    /// </summary>
    public class BilibiliToolUsage : ToolUsageBase
    {
        protected override bool Process(AudioProcessTaskModel model, SaveSettings settings)
        {
            string outputFileName = GetOutputFileName(model, settings.OutPutExtension);
            return RunFFmpeg(builder =>
            {
                builder.Input(model.BilibiliVideo.AudioFilePath_Copy).SetArg("-acodec", settings.BiliM4sToFormat);
                if (settings.SampleRate.HasValue)
                {
                    builder.SetSampleRate(settings.SampleRate.Value);
                }
                if (settings.Channels.HasValue)
                {
                    builder.SetChannels(settings.Channels.Value);
                }
                if (settings.BitRate > 0)
                {
                    builder.SetBitrate(settings.BitRate / 1000);
                }
                builder.Output(outputFileName);
            }, outputFileName);
        }
    }
}
