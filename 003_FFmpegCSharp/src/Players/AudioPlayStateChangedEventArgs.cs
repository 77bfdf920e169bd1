/*
 * Event data carrying the AudioPlayState value reported when an audio player's play state changes.
 */
using NAudio.Wave;
using System;

namespace FFmpegCSharp.Players
{
    public class AudioPlayStateChangedEventArgs : EventArgs
    {
        public AudioPlayState State { get; }

        public AudioPlayStateChangedEventArgs(AudioPlayState state)
        {
            State = state;
        }
    }
}
