/*
 * Stand-in for the FFmpeg.AutoGen package (only 7.1.1 is served, and it needs FFmpeg 7.1): the
 * enums that FFmpegCSharp uses, with the values of Debian's FFmpeg 5.1 headers.
 */
namespace FFmpeg.AutoGen
{
    public enum AVMediaType
    {
        AVMEDIA_TYPE_UNKNOWN = -1,
        AVMEDIA_TYPE_VIDEO = 0,
        AVMEDIA_TYPE_AUDIO = 1,
    }

    public enum AVSampleFormat
    {
        AV_SAMPLE_FMT_NONE = -1,
        AV_SAMPLE_FMT_U8 = 0,
        AV_SAMPLE_FMT_S16 = 1,
        AV_SAMPLE_FMT_S32 = 2,
        AV_SAMPLE_FMT_FLT = 3,
        AV_SAMPLE_FMT_DBL = 4,
        AV_SAMPLE_FMT_U8P = 5,
        AV_SAMPLE_FMT_S16P = 6,
        AV_SAMPLE_FMT_S32P = 7,
        AV_SAMPLE_FMT_FLTP = 8,
        AV_SAMPLE_FMT_DBLP = 9,
        AV_SAMPLE_FMT_S64 = 10,
        AV_SAMPLE_FMT_S64P = 11,
        AV_SAMPLE_FMT_NB = 12,
    }

    public enum AVChannelOrder
    {
        AV_CHANNEL_ORDER_UNSPEC = 0,
        AV_CHANNEL_ORDER_NATIVE = 1,
        AV_CHANNEL_ORDER_CUSTOM = 2,
        AV_CHANNEL_ORDER_AMBISONIC = 3,
    }

    /// <summary>Codec ids are only handed from an output format to avcodec_find_encoder.</summary>
    public enum AVCodecID
    {
        AV_CODEC_ID_NONE = 0,
    }

    public enum AVRounding
    {
        AV_ROUND_ZERO = 0,
        AV_ROUND_INF = 1,
        AV_ROUND_DOWN = 2,
        AV_ROUND_UP = 3,
        AV_ROUND_NEAR_INF = 5,
    }
}
