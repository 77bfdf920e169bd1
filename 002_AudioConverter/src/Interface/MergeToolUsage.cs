/*
 * Merge: joins all tasks, in list order, into one file named from the first, through a concat
 * stream (every source is read in the first one's format).
 */
using AudioConverter.Model;
using FFmpegCSharp.Codec;
using FFmpegCSharp.Streams;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AudioConverter.Interface
{
    /// <summary>
    /// 音频合并
    /// </summary>
    public class MergeToolUsage : ToolUsageBase
    {
        public override Task<bool> StartProcess(List<AudioProcessTaskModel> models, SaveSettings settings)
        {
            return Task.Run(() =>
            {
                using (var concat = new FFmpegAudioConcatStream(models.Select(p => new FFmpegAudioDecodeStream(p.SourceFilePath))))
                {
                    FFmpegAudioEncoder.Encode(concat, GetEncodeSettings(settings), GetOutputFileName(models[0], settings.OutPutExtension));
                }
                return true;
            });
        }

        protected override bool Process(AudioProcessTaskModel model, SaveSettings settings)
        {
            return StartProcess(new List<AudioProcessTaskModel> { model }, settings).Result;
        }
    }
}
