/*
 * Event data carrying the playback time reported when an audio player's current time changes.
 */
using System;

namespace FFmpegCSharp.Players
{
    public class AudioPlayCurrentTimeChangedEventArgs : EventArgs
    {
        public TimeSpan CurrentTime { get; }

        public AudioPlayCurrentTimeChangedEventArgs(TimeSpan currentTime)
        {
            CurrentTime = currentTime;
        }
    }
}
