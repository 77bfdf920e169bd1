/*
 * Stand-in for the FFmpeg.AutoGen package: the FFmpeg structs that FFmpegCSharp touches. Only the
 * fields it reads or writes are declared, each at its offset in Debian's FFmpeg 5.1 (x86-64)
 * headers; the structs are only ever used through pointers that FFmpeg allocates. AVRational and
 * AVChannelLayout are also copied by value and so have their full size.
 */
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    public struct AVRational
    {
        public int num;
        public int den;
    }

    [StructLayout(LayoutKind.Explicit, Size = 24)]
    public struct AVChannelLayout
    {
        [FieldOffset(0)] public AVChannelOrder order;
        [FieldOffset(4)] public int nb_channels;
    }

    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct AVFormatContext
    {
        [FieldOffset(16)] public AVOutputFormat* oformat;
        [FieldOffset(32)] public AVIOContext* pb;
        [FieldOffset(48)] public AVStream** streams;
        [FieldOffset(64)] public long start_time;
        [FieldOffset(72)] public long duration;
        [FieldOffset(176)] public AVDictionary* metadata;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct AVOutputFormat
    {
        [FieldOffset(32)] public AVCodecID audio_codec;
        [FieldOffset(44)] public int flags;
    }

    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct AVStream
    {
        [FieldOffset(0)] public int index;
        [FieldOffset(16)] public AVRational time_base;
        [FieldOffset(208)] public AVCodecParameters* codecpar;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct AVCodecContext
    {
        [FieldOffset(56)] public long bit_rate;
        [FieldOffset(76)] public int flags;
        [FieldOffset(100)] public AVRational time_base;
        [FieldOffset(352)] public int sample_rate;
        [FieldOffset(360)] public AVSampleFormat sample_fmt;
        [FieldOffset(364)] public int frame_size;
        [FieldOffset(724)] public AVRational pkt_timebase;
        [FieldOffset(920)] public AVChannelLayout ch_layout;
    }

    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct AVCodec
    {
        [FieldOffset(56)] public AVSampleFormat* sample_fmts;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct AVPacket
    {
        [FieldOffset(36)] public int stream_index;
    }

    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct AVFrame
    {
        [FieldOffset(96)] public byte** extended_data;
        [FieldOffset(112)] public int nb_samples;
        [FieldOffset(116)] public int format;
        [FieldOffset(136)] public long pts;
        [FieldOffset(208)] public int sample_rate;
        [FieldOffset(448)] public AVChannelLayout ch_layout;
    }

    public unsafe struct AVDictionaryEntry
    {
        public byte* key;
        public byte* value;
    }

    /// <summary>Opaque to FFmpegCSharp: only pointers to these are passed on.</summary>
    public struct AVCodecParameters { }

    public struct AVDictionary { }

    public struct AVInputFormat { }

    public struct AVIOContext { }

    public struct AVAudioFifo { }

    public struct SwrContext { }
}
