/*
 * Stand-in for the FFmpeg.AutoGen package (only 7.1.1 is served, and it needs FFmpeg 7.1): the
 * functions and constants of class ffmpeg that FFmpegCSharp calls, bound with DllImport to
 * FFmpeg 5.1, which does the real work. The names are those of FFmpeg's Windows DLLs; under Mono
 * the dllmap in FFmpegCSharp.dll.config points them at Debian's libavformat59, libavcodec59,
 * libavutil57, libswresample4 and libavdevice59. Strings are passed as UTF-8.
 */
using System;
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    public static unsafe class ffmpeg
    {
        private const string AvCodec = "avcodec-59";
        private const string AvDevice = "avdevice-59";
        private const string AvFormat = "avformat-59";
        private const string AvUtil = "avutil-57";
        private const string SwResample = "swresample-4";
        private const CallingConvention Cdecl = CallingConvention.Cdecl;

        public const int AV_TIME_BASE = 1000000;
        public const int EAGAIN = 11;
        public const int AVFMT_NOFILE = 0x0001;
        public const int AVFMT_GLOBALHEADER = 0x0040;
        public const int AV_CODEC_FLAG_GLOBAL_HEADER = 1 << 22;
        public const int AVIO_FLAG_WRITE = 2;
        public const int AVSEEK_FLAG_BACKWARD = 1;
        public const long AV_NOPTS_VALUE = long.MinValue;
        /// <summary>FFERRTAG('E','O','F',' ').</summary>
        public static readonly int AVERROR_EOF = -('E' | ('O' << 8) | ('F' << 16) | (' ' << 24));

        public static int AVERROR(int e) => -e;

        private static string _rootPath;

        /// <summary>
        /// The folder of FFmpeg's DLLs. Under Windows it becomes the DLL search folder, so the calls
        /// below load the DLLs from it; elsewhere the system's libraries are used.
        /// </summary>
        public static string RootPath
        {
            get => _rootPath;
            set
            {
                _rootPath = value;
                // Outside Windows the value is only stored and read back and changes nothing,
                // unlike FFmpeg.AutoGen, whose loader looks for its libraries in RootPath on every
                // platform.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    SetDllDirectory(value);
                }
            }
        }

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern bool SetDllDirectory(string path);

        #region avdevice

        [DllImport(AvDevice, CallingConvention = Cdecl)]
        public static extern void avdevice_register_all();

        #endregion

        #region avformat

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern AVFormatContext* avformat_alloc_context();

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int avformat_open_input(AVFormatContext** ps, [MarshalAs(UnmanagedType.LPUTF8Str)] string url, AVInputFormat* fmt, AVDictionary** options);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int avformat_find_stream_info(AVFormatContext* ic, AVDictionary** options);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int av_find_best_stream(AVFormatContext* ic, AVMediaType type, int wanted_stream_nb, int related_stream, AVCodec** decoder_ret, int flags);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int av_read_frame(AVFormatContext* s, AVPacket* pkt);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int av_seek_frame(AVFormatContext* s, int stream_index, long timestamp, int flags);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern void avformat_close_input(AVFormatContext** s);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int avformat_alloc_output_context2(AVFormatContext** ctx, AVOutputFormat* oformat, [MarshalAs(UnmanagedType.LPUTF8Str)] string format_name, [MarshalAs(UnmanagedType.LPUTF8Str)] string filename);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern AVStream* avformat_new_stream(AVFormatContext* s, AVCodec* c);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int avio_open(AVIOContext** s, [MarshalAs(UnmanagedType.LPUTF8Str)] string url, int flags);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int avio_closep(AVIOContext** s);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int avformat_write_header(AVFormatContext* s, AVDictionary** options);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int av_interleaved_write_frame(AVFormatContext* s, AVPacket* pkt);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern int av_write_trailer(AVFormatContext* s);

        [DllImport(AvFormat, CallingConvention = Cdecl)]
        public static extern void avformat_free_context(AVFormatContext* s);

        #endregion

        #region avcodec

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern AVCodec* avcodec_find_encoder(AVCodecID id);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern AVCodecContext* avcodec_alloc_context3(AVCodec* codec);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern void avcodec_free_context(AVCodecContext** avctx);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern int avcodec_parameters_to_context(AVCodecContext* codec, AVCodecParameters* par);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern int avcodec_parameters_from_context(AVCodecParameters* par, AVCodecContext* codec);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern int avcodec_open2(AVCodecContext* avctx, AVCodec* codec, AVDictionary** options);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern int avcodec_send_packet(AVCodecContext* avctx, AVPacket* avpkt);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern int avcodec_receive_frame(AVCodecContext* avctx, AVFrame* frame);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern int avcodec_send_frame(AVCodecContext* avctx, AVFrame* frame);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern int avcodec_receive_packet(AVCodecContext* avctx, AVPacket* avpkt);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern void avcodec_flush_buffers(AVCodecContext* avctx);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern AVPacket* av_packet_alloc();

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern void av_packet_free(AVPacket** pkt);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern void av_packet_unref(AVPacket* pkt);

        [DllImport(AvCodec, CallingConvention = Cdecl)]
        public static extern void av_packet_rescale_ts(AVPacket* pkt, AVRational tb_src, AVRational tb_dst);

        #endregion

        #region avutil

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern AVFrame* av_frame_alloc();

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern void av_frame_free(AVFrame** frame);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern void av_frame_unref(AVFrame* frame);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_frame_get_buffer(AVFrame* frame, int align);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern void av_channel_layout_default(AVChannelLayout* ch_layout, int nb_channels);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_channel_layout_copy(AVChannelLayout* dst, AVChannelLayout* src);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_get_bytes_per_sample(AVSampleFormat sample_fmt);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern AVSampleFormat av_get_packed_sample_fmt(AVSampleFormat sample_fmt);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_samples_alloc(byte** audio_data, int* linesize, int nb_channels, int nb_samples, AVSampleFormat sample_fmt, int align);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_samples_get_buffer_size(int* linesize, int nb_channels, int nb_samples, AVSampleFormat sample_fmt, int align);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern long av_rescale_rnd(long a, long b, long c, AVRounding rnd);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern void* av_mallocz(ulong size);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern void av_free(void* ptr);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern void av_freep(void* ptr);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_strerror(int errnum, byte* errbuf, ulong errbuf_size);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_dict_set(AVDictionary** pm, [MarshalAs(UnmanagedType.LPUTF8Str)] string key, [MarshalAs(UnmanagedType.LPUTF8Str)] string value, int flags);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern AVDictionaryEntry* av_dict_get(AVDictionary* m, [MarshalAs(UnmanagedType.LPUTF8Str)] string key, AVDictionaryEntry* prev, int flags);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_dict_copy(AVDictionary** dst, AVDictionary* src, int flags);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern AVAudioFifo* av_audio_fifo_alloc(AVSampleFormat sample_fmt, int channels, int nb_samples);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern void av_audio_fifo_free(AVAudioFifo* af);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_audio_fifo_write(AVAudioFifo* af, void** data, int nb_samples);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_audio_fifo_read(AVAudioFifo* af, void** data, int nb_samples);

        [DllImport(AvUtil, CallingConvention = Cdecl)]
        public static extern int av_audio_fifo_size(AVAudioFifo* af);

        #endregion

        #region swresample

        [DllImport(SwResample, CallingConvention = Cdecl)]
        public static extern int swr_alloc_set_opts2(SwrContext** ps, AVChannelLayout* out_ch_layout, AVSampleFormat out_sample_fmt, int out_sample_rate, AVChannelLayout* in_ch_layout, AVSampleFormat in_sample_fmt, int in_sample_rate, int log_offset, void* log_ctx);

        [DllImport(SwResample, CallingConvention = Cdecl)]
        public static extern int swr_init(SwrContext* s);

        [DllImport(SwResample, CallingConvention = Cdecl)]
        public static extern void swr_free(SwrContext** s);

        [DllImport(SwResample, CallingConvention = Cdecl)]
        public static extern long swr_get_delay(SwrContext* s, long @base);

        [DllImport(SwResample, CallingConvention = Cdecl)]
        public static extern int swr_convert(SwrContext* s, byte** @out, int out_count, byte** @in, int in_count);

        [DllImport(SwResample, CallingConvention = Cdecl)]
        public static extern int swr_drop_output(SwrContext* s, int count);

        #endregion
    }
}
