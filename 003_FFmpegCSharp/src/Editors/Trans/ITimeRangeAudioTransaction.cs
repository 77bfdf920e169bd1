/*
 * A transaction that also exposes two time ranges: BeginTime/EndTime and the New pair.
 */
using System;

namespace FFmpegCSharp.Editors.Trans
{
    public interface ITimeRangeAudioTransaction : IAudioTransaction
    {
        TimeSpan BeginTime { get; }
        TimeSpan EndTime { get; }

        TimeSpan NewBeginTime { get; }
        TimeSpan NewEndTime { get; }
    }
}
