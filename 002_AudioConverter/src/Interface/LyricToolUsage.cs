/*
 * Lyric: turns a subtitle file into LRC lyrics with the ffmpeg command line, as plain text (the
 * text encoder drops the subtitles' styling markup).
 */
using AudioConverter.Model;

namespace AudioConverter.Interface
{
    /// <summary>
    /// 歌词转换
    /// </summary>
    public class LyricToolUsage : ToolUsageBase
    {
        protected override bool Process(AudioProcessTaskModel model, SaveSettings settings)
        {
            string outputFileName = GetOutputFileName(model, ".lrc");
            return RunFFmpeg(builder => builder.Input(model.SourceFilePath).SetArg("-c:s", "text").Output(outputFileName), outputFileName);
        }
    }
}
