/*
 * Exception type for FFmpeg audio decode stream errors, with empty, message-only and
 * message-plus-inner-exception constructors.
 */
using System;

namespace FFmpegCSharp.Streams
{
    public class FFmpegAudioDecodeStreamException : Exception
    {
        public FFmpegAudioDecodeStreamException(string message, Exception exception) : base(message, exception) { }

        public FFmpegAudioDecodeStreamException(string message) : base(message) { }

        public FFmpegAudioDecodeStreamException() { }
    }
}
