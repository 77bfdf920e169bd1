/*
 * Holds the optional output sample rate, channels, sample format and bit rate; _Encode substitutes
 * an empty instance when it is given null.
 */
using FFmpeg.AutoGen;

namespace FFmpegCSharp.Codec
{
    public class FFmpegAudioEncodeSettings
    {
        public int? SampleRate { get; set; }

        public int? Channels { get; set; }

        public AVSampleFormat? SampleFormat { get; set; }

        public long? BitRate { get; set; }
    }
}
