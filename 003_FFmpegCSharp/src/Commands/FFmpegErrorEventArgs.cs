/*
 * Carries the exception reported through an error event to its handlers.
 */
using System;

namespace FFmpegCSharp.Commands
{
    public class FFmpegErrorEventArgs : EventArgs
    {
        public Exception Exception { get; }

        public FFmpegErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
