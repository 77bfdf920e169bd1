/*
 * Opens an audio file with FFmpeg, decodes its best audio stream and hands decoded frames out
 * either as native buffers or copied into a managed FFmpegAudioData buffer, in the output format
 * chosen by the settings. Construction runs Init, which opens the format and codec contexts,
 * applies the output format and allocates a packet and frame that every later read reuses. For
 * .aac and .mmf files the constructor then decodes the whole stream once to count samples and
 * stores the derived length in the format context's duration. Public read and format-change calls
 * serialize on one lock object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;

namespace FFmpegCSharp.Codec
{
    public unsafe partial class FFmpegAudioDecoder : IAudioDecoder, IDisposable
    {
        /// <summary>
        /// Shared by SetOutputFormat and the public ReadNextFrame overloads; Monitor locks are
        /// reentrant, so one locked overload can call another.
        /// </summary>
        private readonly object r_lock_obj = new object();

        /// <summary>
        /// Only these extensions trigger the sample-counting pass in RecalcDuration; the match
        /// ignores case.
        /// </summary>
        private readonly string[] r_recalcDurationExts = new string[]
        {
            ".aac",
            ".mmf"
        };

        private string _fileName;


        private AVFormatContext* _formatContext;
        private AVCodecContext* _codecContext;
        private SwrContext* _swrContext; //格式转换
        private AVPacket* _packet;
        private AVFrame* _frame;
        private AVStream* _inputAudioStream;
        private int _inputAudioStreamIndex;

        private int _outputSampleRate;
        private int _outputChannels;
        private AVChannelLayout _outputChannelLayout;
        private int _outputBitsPerSample;
        private int _outputBlockAlign;
        private int _outputAverageBytesPerSecond;
        private AVSampleFormat _outputSampleFormat;

        private Dictionary<string, string> _metadata;
        private TimeSpan _currentTime;

        public string FileName => _fileName;
        /// <summary>
        /// In AV_TIME_BASE units (microseconds), and 0 before the format context exists.
        /// </summary>
        public long Duration => _formatContext == null ? 0 : _formatContext->duration;
        /// <summary>
        /// The exact duration, e.g. 9,800,000 gives 9.8 seconds.
        /// </summary>
        public TimeSpan TotalTime => TimeSpan.FromTicks(Duration * TimeSpan.TicksPerSecond / ffmpeg.AV_TIME_BASE);

        public TimeSpan CurrentTime
        {
            get { return _currentTime; }
            set { SeekTime(value); }
        }

        /// <summary>
        /// The duration in whole output blocks, e.g. 9.8 s at 44,100 Hz and 4 bytes a block gives
        /// 1,728,720 bytes.
        /// </summary>
        public long BytesLength => Duration * OutputSampleRate / ffmpeg.AV_TIME_BASE * OutputBlockAlign;
        /// <summary>
        /// These input properties read the codec context directly, so they need a successful Init.
        /// </summary>
        public int SampleRate => _codecContext->sample_rate;
        public int Channels => _codecContext->ch_layout.nb_channels;
        public AVSampleFormat SampleFormat => _codecContext->sample_fmt;
        public long BitRate => _codecContext->bit_rate;
        public int OutputSampleRate => _outputSampleRate;
        public int OutputChannels => _outputChannels;
        public AVChannelLayout OutputChannelLayout => _outputChannelLayout;
        public AVSampleFormat OutputSampleFormat => _outputSampleFormat;
        public int OutputAverageBytesPerSecond => _outputAverageBytesPerSecond;
        public int OutputBlockAlign => _outputBlockAlign;
        public int OutputBitsPerSample => _outputBitsPerSample;

        /// <summary>
        /// Points into the format context's own dictionary and is only valid while that context is
        /// alive.
        /// </summary>
        public AVDictionary* MetadataPtr => _formatContext->metadata;

        #region 构造

        public FFmpegAudioDecoder(string fileName, FFmpegAudioDecodeSettings settings) : this(fileName, settings, default) { }

        public FFmpegAudioDecoder(string fileName) : this(fileName, null) { }

        /// <param name="duration"> 单位微妙 1s = <see cref="ffmpeg.AV_TIME_BASE"/> μs</param>
        internal FFmpegAudioDecoder(string fileName, FFmpegAudioDecodeSettings settings, long? duration = default)
        {
            Init(fileName, settings);
            // A null duration means the length is unknown and must be worked out; a supplied value
            // is written over the header's duration and skips the decoding pass.
            if (duration == null)
            {
                RecalcDuration();
            }
            else
            {
                _formatContext->duration = duration.Value;
            }
        }
        #endregion

        #region 方法

        public FFmpegAudioDecoder Clone()
        {
            // Only a positive duration is passed on, so a clone whose source has no usable length
            // recalculates it.
            long? duration = null;
            if (Duration > 0)
            {
                duration = Duration;
            }

            // Reopens the file rather than sharing native contexts, copying just the output
            // settings and the known duration.
            return new FFmpegAudioDecoder(FileName,
                new FFmpegAudioDecodeSettings()
                {
                    OutputChannels = OutputChannels,
                    OutputSampleFormat = OutputSampleFormat,
                    OutputSampleRate = OutputSampleRate
                },
                duration);
        }

        private void Init(string fileName, FFmpegAudioDecodeSettings settings)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException();
            }

            try
            {
                _fileName = fileName;

                int result = 0;

                #region 输入

                // 分配格式化上下文

                var formatContext = ffmpeg.avformat_alloc_context();

                // The field is set only after opening succeeds, so on failure the Dispose call in
                // the catch block never receives a context that FFmpeg has already released.
                result = ffmpeg.avformat_open_input(&formatContext, fileName, null, null);
                if (result < 0)
                {
                    throw new FFmpegAudioDecodeException(nameof(ffmpeg.avformat_open_input), result);
                }

                _formatContext = formatContext;

                result = ffmpeg.avformat_find_stream_info(formatContext, null);
                if (result < 0)
                {
                    throw new FFmpegAudioDecodeException(nameof(ffmpeg.avformat_find_stream_info), result);
                }

                AVCodec* decoder = null;
                // Also returns the matching decoder through the pointer, which is then used to
                // allocate and open the codec context.
                var streamIndex = ffmpeg.av_find_best_stream(formatContext, AVMediaType.AVMEDIA_TYPE_AUDIO, -1, -1,
                    &decoder, 0);
                if (streamIndex < 0)
                {
                    throw new FFmpegAudioDecodeException(nameof(ffmpeg.av_find_best_stream), streamIndex);
                }

                _inputAudioStreamIndex = streamIndex;

                var inputAudioStream = _inputAudioStream = formatContext->streams[streamIndex];

                //输入的音频解码器
                var codecContext = _codecContext = ffmpeg.avcodec_alloc_context3(decoder);
                // Stream parameters must be copied into the codec context before avcodec_open2, or
                // the decoder would open without the stream's sample rate and layout.
                result = ffmpeg.avcodec_parameters_to_context(codecContext, inputAudioStream->codecpar);
                if (result < 0)
                {
                    throw new FFmpegAudioDecodeException(nameof(ffmpeg.avcodec_parameters_to_context), result);
                }

                // Lets the decoder move a frame's time past the samples it skips.
                codecContext->pkt_timebase = inputAudioStream->time_base;

                result = ffmpeg.avcodec_open2(codecContext, decoder, null);
                if (result < 0)
                {
                    throw new FFmpegAudioDecodeException(nameof(ffmpeg.avcodec_open2), result);
                }

                // Runs after the codec is open because the conversion setup can depend on the
                // input sample rate, channel layout and format.
                _SetOutputFormat(settings);

                #endregion

                // Allocated once and reused for every read; unref calls clear them between uses.
                _packet = ffmpeg.av_packet_alloc();
                _frame = ffmpeg.av_frame_alloc();
            }
            catch
            {
                // Fields are assigned as each object is created, so this releases whatever was set
                // up before the failure and then rethrows the original exception.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// 重新计算时长
        /// 对于部分无法从头获取正确时长的编码格式，估算时长
        /// </summary>
        private void RecalcDuration()
        {
            string extension = Path.GetExtension(_fileName);

            if (!r_recalcDurationExts.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                return;
            }

            long samples = 0;

            // 估算持续时间
            while (true)
            {
                // Releases the buffers held from the previous iteration before the packet and
                // frame are filled again.
                ffmpeg.av_frame_unref(_frame);
                ffmpeg.av_packet_unref(_packet);

                var result = ffmpeg.av_read_frame(_formatContext, _packet);
                if (result == ffmpeg.AVERROR_EOF)
                    break;
                if (result == ffmpeg.AVERROR(ffmpeg.EAGAIN))
                    continue;

                if (result < 0)
                {
                    throw new FFmpegAudioDecodeException(nameof(ffmpeg.av_read_frame), result);
                }

                // Packets from other streams, such as cover art, are skipped so that only audio
                // samples are counted.
                if (_packet->stream_index != _inputAudioStreamIndex)
                    continue;

                result = ffmpeg.avcodec_send_packet(_codecContext, _packet);
                if (result < 0)
                    continue;

                // Counts samples per channel, so the count does not depend on the channel count.
                while ((result = ffmpeg.avcodec_receive_frame(_codecContext, _frame)) == 0)
                    samples += _frame->nb_samples;
                if (result == ffmpeg.AVERROR_EOF)
                    break;
                if (result == ffmpeg.AVERROR(ffmpeg.EAGAIN))
                    continue;
                if (result < 0)
                {
                    throw new FFmpegAudioDecodeException(nameof(ffmpeg.avcodec_receive_frame), result);
                }
            }

            // The counting pass has read to the end of the stream, so the position is set back to
            // zero before the stored length changes.
            SeekTime(TimeSpan.Zero);
            // Example: 441,000 samples at 44,100 Hz give 10 s, stored as 10,000,000.
            _formatContext->duration = (long)((double)samples / _codecContext->sample_rate * ffmpeg.AV_TIME_BASE);
        }

        private void _InitOutputArgs(int outputSampleRate, int outputChannels, AVSampleFormat outputSampleFormat)
        {
            _outputSampleRate = outputSampleRate;
            _outputChannels = outputChannels;
            _outputSampleFormat = outputSampleFormat;
            AVChannelLayout channelLayout;
            // Picks FFmpeg's default layout for the channel count, e.g. stereo for 2.
            ffmpeg.av_channel_layout_default(&channelLayout, _outputChannels);
            _outputChannelLayout = channelLayout;
            // Example: 44,100 Hz, 2 channels, 16-bit signed gives 2 bytes → 16 bits, block align 2
            // × 2 = 4, and 44,100 × 4 = 176,400 bytes per second.
            _outputBitsPerSample = ffmpeg.av_get_bytes_per_sample(_outputSampleFormat) * 8;
            _outputBlockAlign = outputChannels * (_outputBitsPerSample / 8);
            _outputAverageBytesPerSecond = _outputSampleRate * _outputBlockAlign;
        }

        #endregion

        public void SetOutputFormat(FFmpegAudioDecodeSettings settings)
        {
            lock (r_lock_obj)
            {
                _SetOutputFormat(settings);
            }
        }

        /// <summary>
        /// 读取下个 Frame
        /// </summary>
        public bool ReadNextFrame(ref FFmpegAudioData audioData)
        {
            lock (r_lock_obj)
            {
                byte* temp = null;
                byte** ptemp = &temp;
                if (ReadNextFrame(&ptemp, out var samples, out var bytesSize))
                {
                    // The managed buffer is reused when its length already matches and is replaced
                    // otherwise, so callers must not keep a reference expecting it to stay the
                    // same.
                    if (audioData.Buffer == null || audioData.Buffer.Length != bytesSize)
                    {
                        audioData.Buffer = new byte[bytesSize];
                    }

                    // Copies the converted samples out of native memory before the native buffer
                    // is released below.
                    Marshal.Copy((IntPtr)(*ptemp), audioData.Buffer, 0, bytesSize);

                    audioData.Samples = samples;
                    audioData.SampleRate = _outputSampleRate;
                    audioData.Channels = _outputChannels;
                    audioData.SampleFormat = _outputSampleFormat;

                    // Frees the buffer that the pointer overload allocated and sets temp back to
                    // null.
                    ffmpeg.av_freep(ptemp);
                    return true;
                }
            }

            // Also reached when no frame could be read, leaving audioData unchanged.
            return false;
        }

        public int ReadNextFrame(byte*** data)
        {
            return ReadNextFrame(data, out var bytesSize);
        }

        public int ReadNextFrame(byte*** data, out int bytesSize)
        {
            lock (r_lock_obj)
            {
                if (ReadNextFrame(data, out var samples, out bytesSize))
                {
                    return samples;
                }
            }

            // Zero samples means no frame was read; bytesSize is whatever the inner call set.
            return 0;
        }

        /// <summary>
        /// Updates only the reported position without seeking the demuxer.
        /// </summary>
        private void SetTimeNoSeek(TimeSpan time)
        {
            var totalSeconds = TotalTime.TotalSeconds;
            var newTime = time.TotalSeconds;
            // Clamps only the upper end, e.g. with TotalTime 10 s a request of 12.5 s becomes 10
            // s, while a negative time is kept.
            if (newTime > totalSeconds)
            {
                newTime = totalSeconds;
            }

            _currentTime = TimeSpan.FromSeconds(newTime);
        }

        #region IDisposable

        private bool disposedValue;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
