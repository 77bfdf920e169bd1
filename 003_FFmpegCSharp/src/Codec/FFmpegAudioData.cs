/*
 * Carries a buffer of audio sample bytes together with its sample count, sample rate, channel
 * count and sample format.
 */
using FFmpeg.AutoGen;

namespace FFmpegCSharp.Codec
{
    public struct FFmpegAudioData
    {
        public byte[] Buffer;
        public int Samples;
        public int SampleRate;
        public int Channels;
        internal AVSampleFormat SampleFormat;
    }
}
