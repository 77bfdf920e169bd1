/*
 * Substitutes the decoded ReplaceFile for the BeginTime to EndTime span of the old stream. It
 * concatenates the head before BeginTime, the new file and the tail after EndTime, cutting each
 * old piece from its own clone. The head or tail is left out when the span reaches the start or
 * end of the stream.
 */
using System;
using System.Collections.Generic;
using FFmpegCSharp.Streams;

namespace FFmpegCSharp.Editors.Trans
{
    /// <summary>
    /// 替换音频中的某一段
    /// </summary>
    public class ReplaceAudioTransaction : BaseAudioTransaction, ITimeRangeAudioTransaction
    {
        public TimeSpan BeginTime { get; private set; }

        public TimeSpan EndTime { get; private set; }

        public TimeSpan NewBeginTime { get; private set; }

        public TimeSpan NewEndTime { get; private set; }

        public string ReplaceFile { get; private set; }

        public ReplaceAudioTransaction(TimeSpan beginTime, TimeSpan endTime, string replaceFile)
        {
            if (beginTime > endTime)
            {
                throw new ArgumentException();
            }
            BeginTime = beginTime;
            EndTime = endTime;
            ReplaceFile = replaceFile;
        }

        protected override FFmpegAudioStream CreateNewStream()
        {
            List<FFmpegAudioStream> inputStreams = new List<FFmpegAudioStream>();
            if (BeginTime > TimeSpan.Zero)
            {
                inputStreams.Add(new FFmpegAudioCutStream(OldStream.Clone(), TimeSpan.Zero, BeginTime));
            }
            FFmpegAudioDecodeStream replaceStream = new FFmpegAudioDecodeStream(ReplaceFile);
            inputStreams.Add(replaceStream);

            NewBeginTime = BeginTime;
            // The new span follows the replacement's own length, not EndTime. Replacing 4s to 10s
            // with a 2s file gives 4s to 6s, and the later audio moves 4s earlier.
            NewEndTime = BeginTime + replaceStream.TotalTime;

            if (EndTime < OldStream.TotalTime)
            {
                inputStreams.Add(new FFmpegAudioCutStream(OldStream.Clone(), EndTime, OldStream.TotalTime));
            }

            return new FFmpegAudioConcatStream(inputStreams);
        }
    }
}
