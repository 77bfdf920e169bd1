/*
 * Keeps only the part of the old stream between BeginTime and EndTime, cut from a clone of the old
 * stream. In the result the kept range starts at zero and ends at the new stream's total length.
 */
using System;
using FFmpegCSharp.Streams;

namespace FFmpegCSharp.Editors.Trans
{
    /// <summary>
    /// 裁剪音频
    /// </summary>
    public class CutAudioTransaction : BaseAudioTransaction, ITimeRangeAudioTransaction
    {
        public TimeSpan BeginTime { get; private set; }

        public TimeSpan EndTime { get; private set; }

        public TimeSpan NewBeginTime { get; private set; }

        public TimeSpan NewEndTime { get; private set; }

        public CutAudioTransaction(TimeSpan beginTime, TimeSpan endTime)
        {
            // Equal times are accepted; only a reversed range is rejected.
            if (beginTime > endTime)
            {
                throw new ArgumentException();
            }
            BeginTime = beginTime;
            EndTime = endTime;
        }

        protected override FFmpegAudioStream CreateNewStream()
        {
            FFmpegAudioCutStream newStream = new FFmpegAudioCutStream(OldStream.Clone(), BeginTime, EndTime);
            NewBeginTime = TimeSpan.Zero;
            NewEndTime = newStream.TotalTime;
            return newStream;
        }
    }
}
