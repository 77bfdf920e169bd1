/*
 * Holds the optional target sample rate, channel count and sample format that are passed to a
 * decoder's SetOutputFormat.
 */
using FFmpeg.AutoGen;

namespace FFmpegCSharp.Codec
{
    public class FFmpegAudioDecodeSettings
    {
        public int? OutputSampleRate { get; set; }

        public int? OutputChannels { get; set; }

        public AVSampleFormat? OutputSampleFormat { get; set; }
    }
}
