/*
 * Event data with a settable Overwrite flag that starts as false.
 */
using System;

namespace FFmpegCSharp.Commands
{
    public class FFmpegOutputFileExistsNotityEventArgs : EventArgs
    {
        public bool Overwrite { get; set; } = false;
    }
}
