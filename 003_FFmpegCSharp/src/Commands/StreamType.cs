/*
 * Flag values that select video, audio, or both combined as 3.
 */
using System;

namespace FFmpegCSharp.Commands
{
    [Flags]
    public enum StreamType
    {
        Video = 1,
        Audio = 2
    }
}
