/*
 * Removes the audio between BeginTime and EndTime by concatenating the piece before BeginTime with
 * the piece after EndTime. Each piece is cut from its own clone of the old stream. When only one
 * piece exists, it is returned directly rather than wrapped in a concat stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFmpegCSharp.Streams;

namespace FFmpegCSharp.Editors.Trans
{
    /// <summary>
    /// 删除音频中某段时间的音频
    /// </summary>
    public class DeleteRangeAudioTransaction : BaseAudioTransaction, ITimeRangeAudioTransaction
    {
        public TimeSpan BeginTime { get; private set; }

        public TimeSpan EndTime { get; private set; }

        public TimeSpan NewBeginTime { get; private set; }

        public TimeSpan NewEndTime { get; private set; }

        public DeleteRangeAudioTransaction(TimeSpan beginTime, TimeSpan endTime)
        {
            if (beginTime > endTime)
            {
                throw new ArgumentException();
            }
            BeginTime = beginTime;
            EndTime = endTime;
        }

        protected override FFmpegAudioStream CreateNewStream()
        {
            // Both new times equal BeginTime because the removed span has no length in the result;
            // deleting 5s to 8s leaves the join at 5s.
            NewBeginTime = NewEndTime = BeginTime;
            List<FFmpegAudioStream> inputStreams = new List<FFmpegAudioStream>();
            if (BeginTime > TimeSpan.Zero)
            {
                inputStreams.Add(new FFmpegAudioCutStream(OldStream.Clone(), TimeSpan.Zero, BeginTime));
            }
            if (EndTime < OldStream.TotalTime)
            {
                inputStreams.Add(new FFmpegAudioCutStream(OldStream.Clone(), EndTime, OldStream.TotalTime));
            }
            if (inputStreams.Count() == 1)
            {
                return inputStreams[0];
            }
            return new FFmpegAudioConcatStream(inputStreams);
        }
    }
}
