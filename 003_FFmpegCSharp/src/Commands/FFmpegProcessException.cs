/*
 * Exception type that carries only a message, with no inner exception.
 */
using System;

namespace FFmpegCSharp.Commands
{
    public class FFmpegProcessException : Exception
    {
        public FFmpegProcessException(string message) : base(message)
        {

        }
    }
}
