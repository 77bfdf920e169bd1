/*
 * Event data with no payload; raising it only signals that the playing stream changed.
 */
using FFmpegCSharp.Codec;
using System;

namespace FFmpegCSharp.Players
{
    public class FFmpegPlayStreamChangedEventArgs : EventArgs
    {
        public FFmpegPlayStreamChangedEventArgs()
        {
            
        }
    }
}
