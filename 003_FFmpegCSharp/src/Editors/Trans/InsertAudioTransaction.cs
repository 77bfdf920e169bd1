/*
 * Splices a decoded file into the old stream at InsertTime by concatenating the head of the old
 * stream, the inserted file and the tail. Head and tail are each cut from a separate clone. The
 * head is skipped when InsertTime is zero, and the tail when InsertTime is at or past the end.
 */
using System;
using System.Collections.Generic;
using FFmpegCSharp.Streams;

namespace FFmpegCSharp.Editors.Trans
{
    /// <summary>
    /// 插入音频
    /// </summary>
    public class InsertAudioTransaction : BaseAudioTransaction, ITimeRangeAudioTransaction
    {
        /// <summary>
        /// Through the range interface, the insertion is a zero-length range at InsertTime.
        /// </summary>
        TimeSpan ITimeRangeAudioTransaction.BeginTime => InsertTime;

        TimeSpan ITimeRangeAudioTransaction.EndTime => InsertTime;

        public TimeSpan InsertTime { get; private set; }

        public TimeSpan NewBeginTime { get; private set; }

        public TimeSpan NewEndTime { get; private set; }

        public string InsertFile { get; private set; }

        public InsertAudioTransaction(TimeSpan insertTime, string insertFile)
        {
            InsertTime = insertTime;
            InsertFile = insertFile;
        }


        protected override FFmpegAudioStream CreateNewStream()
        {
            List<FFmpegAudioStream> inputStreams = new List<FFmpegAudioStream>();
            if (InsertTime > TimeSpan.Zero)
            {
                inputStreams.Add(new FFmpegAudioCutStream(OldStream.Clone(), TimeSpan.Zero, InsertTime));
            }
            FFmpegAudioDecodeStream insertStream = new FFmpegAudioDecodeStream(InsertFile);
            inputStreams.Add(insertStream);

            NewBeginTime = InsertTime;
            // The inserted audio spans its own length from InsertTime, so inserting a 3s file at
            // 10s gives 10s to 13s.
            NewEndTime = InsertTime + insertStream.TotalTime;

            if (InsertTime < OldStream.TotalTime)
            {
                inputStreams.Add(new FFmpegAudioCutStream(OldStream.Clone(), InsertTime, OldStream.TotalTime));
            }

            return new FFmpegAudioConcatStream(inputStreams);
        }
    }
}
