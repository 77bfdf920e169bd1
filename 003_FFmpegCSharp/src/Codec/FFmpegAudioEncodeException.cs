/*
 * Exception for encoding failures. The two-argument form builds its message from the failing
 * function's name, the numeric error code and FFmpeg's text for that code.
 */
using System;
using FFmpegCSharp.Helpers;

namespace FFmpegCSharp.Codec
{
    public class FFmpegAudioEncodeException : Exception
    {
        public FFmpegAudioEncodeException(string function, int errorCode) : base(
            $"{function} calling failed, error code: {errorCode}, error msg: {FFmpegBufferHelper.GetFFmpegErrorMessage(errorCode)}.")
        {
        }

        public FFmpegAudioEncodeException(string message) : base(message)
        {
        }
    }
}
