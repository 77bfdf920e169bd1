/*
 * The other half of FFmpegAudioDecoder: the resampler that converts decoded frames to the output
 * format, frame reading and conversion, seeking, and the release of the native objects.
 */
using System;
using FFmpeg.AutoGen;

namespace FFmpegCSharp.Codec
{
    public unsafe partial class FFmpegAudioDecoder
    {
        /// <summary>
        /// One pointer per output channel, owned by the decoder; ReadNextFrame hands it out with
        /// the converted samples in its first entry, which the caller frees with av_freep.
        /// </summary>
        private byte** _outputPlanes;

        /// <summary>
        /// The time of the last seek and the output samples read since, which give CurrentTime;
        /// the first frame decoded after the seek drops its samples before that time.
        /// </summary>
        private TimeSpan _seekTime;
        private long _samplesSinceSeek;
        private bool _dropBeforeSeekTime;

        /// <summary>
        /// Sets the resampler to the requested rate, channels and sample format; a setting left
        /// null keeps the input's value.
        /// </summary>
        private void _SetOutputFormat(FFmpegAudioDecodeSettings settings)
        {
            _InitOutputArgs(settings?.OutputSampleRate ?? _codecContext->sample_rate,
                settings?.OutputChannels ?? _codecContext->ch_layout.nb_channels,
                settings?.OutputSampleFormat ?? _codecContext->sample_fmt);

            ffmpeg.av_free(_outputPlanes);
            _outputPlanes = (byte**)ffmpeg.av_mallocz((ulong)(_outputChannels * sizeof(byte*)));

            SwrContext* swrContext = _swrContext;
            ffmpeg.swr_free(&swrContext);
            _swrContext = null;

            // An input without a known channel order is taken as the default layout for its count.
            AVChannelLayout inputChannelLayout = _codecContext->ch_layout;
            if (inputChannelLayout.order == AVChannelOrder.AV_CHANNEL_ORDER_UNSPEC)
            {
                ffmpeg.av_channel_layout_default(&inputChannelLayout, inputChannelLayout.nb_channels);
            }
            AVChannelLayout outputChannelLayout = _outputChannelLayout;

            int result = ffmpeg.swr_alloc_set_opts2(&swrContext,
                &outputChannelLayout, _outputSampleFormat, _outputSampleRate,
                &inputChannelLayout, _codecContext->sample_fmt, _codecContext->sample_rate,
                0, null);
            if (result < 0)
            {
                throw new FFmpegAudioDecodeException(nameof(ffmpeg.swr_alloc_set_opts2), result);
            }

            _swrContext = swrContext;

            result = ffmpeg.swr_init(swrContext);
            if (result < 0)
            {
                throw new FFmpegAudioDecodeException(nameof(ffmpeg.swr_init), result);
            }
        }

        /// <summary>
        /// Reads the next frame of the audio stream and converts it to the output format. On
        /// success *data points to the plane pointers, whose first entry holds the samples
        /// (all planes in one buffer) and must be freed with av_freep; false at the end.
        /// </summary>
        public bool ReadNextFrame(byte*** data, out int samples, out int bytesSize)
        {
            lock (r_lock_obj)
            {
                samples = 0;
                bytesSize = 0;

                while (true)
                {
                    bool end = !DecodeNextFrame();
                    int inputSamples = end ? 0 : _frame->nb_samples;
                    if (!end && _dropBeforeSeekTime)
                    {
                        // A seek can land on a frame that begins before its target: the resampler
                        // drops the samples before it. Frame times include the stream's start time.
                        _dropBeforeSeekTime = false;
                        long startTime = _formatContext->start_time == ffmpeg.AV_NOPTS_VALUE ? 0 : _formatContext->start_time;
                        double early = _seekTime.TotalSeconds + (double)startTime / ffmpeg.AV_TIME_BASE
                            - (double)_frame->pts * _inputAudioStream->time_base.num / _inputAudioStream->time_base.den;
                        if (_frame->pts != ffmpeg.AV_NOPTS_VALUE && early > 0)
                        {
                            ffmpeg.swr_drop_output(_swrContext, (int)Math.Round(early * _outputSampleRate));
                        }
                    }

                    // At the end the resampler is drained of the samples it still holds.
                    int outputSamples = (int)ffmpeg.av_rescale_rnd(
                        ffmpeg.swr_get_delay(_swrContext, _codecContext->sample_rate) + inputSamples,
                        _outputSampleRate, _codecContext->sample_rate, AVRounding.AV_ROUND_UP);
                    if (outputSamples <= 0)
                    {
                        if (end)
                            return false;
                        continue;
                    }

                    int result = ffmpeg.av_samples_alloc(_outputPlanes, null, _outputChannels, outputSamples,
                        _outputSampleFormat, 0);
                    if (result < 0)
                    {
                        throw new FFmpegAudioDecodeException(nameof(ffmpeg.av_samples_alloc), result);
                    }

                    result = ffmpeg.swr_convert(_swrContext, _outputPlanes, outputSamples,
                        end ? null : _frame->extended_data, inputSamples);
                    if (result <= 0)
                    {
                        ffmpeg.av_freep(_outputPlanes);
                        if (result < 0)
                        {
                            throw new FFmpegAudioDecodeException(nameof(ffmpeg.swr_convert), result);
                        }
                        if (end)
                            return false;
                        continue;
                    }

                    samples = result;
                    bytesSize = ffmpeg.av_samples_get_buffer_size(null, _outputChannels, samples, _outputSampleFormat, 1);
                    *data = _outputPlanes;

                    _samplesSinceSeek += samples;
                    SetTimeNoSeek(_seekTime + TimeSpan.FromTicks(_samplesSinceSeek * TimeSpan.TicksPerSecond / _outputSampleRate));
                    return true;
                }
            }
        }

        /// <summary>
        /// Decodes the next frame of the audio stream into _frame; false once the decoder is
        /// drained at the end of the file.
        /// </summary>
        private bool DecodeNextFrame()
        {
            while (true)
            {
                ffmpeg.av_frame_unref(_frame);
                int result = ffmpeg.avcodec_receive_frame(_codecContext, _frame);
                if (result == 0)
                    return true;
                if (result == ffmpeg.AVERROR_EOF)
                    return false;
                if (result != ffmpeg.AVERROR(ffmpeg.EAGAIN))
                {
                    throw new FFmpegAudioDecodeException(nameof(ffmpeg.avcodec_receive_frame), result);
                }

                ffmpeg.av_packet_unref(_packet);
                result = ffmpeg.av_read_frame(_formatContext, _packet);
                if (result == ffmpeg.AVERROR_EOF)
                {
                    // A null packet puts the decoder in draining mode.
                    ffmpeg.avcodec_send_packet(_codecContext, null);
                    continue;
                }
                if (result < 0)
                {
                    throw new FFmpegAudioDecodeException(nameof(ffmpeg.av_read_frame), result);
                }

                // Packets of other streams are skipped, and so are packets the decoder refuses.
                if (_packet->stream_index == _inputAudioStreamIndex)
                {
                    ffmpeg.avcodec_send_packet(_codecContext, _packet);
                }
            }
        }

        /// <summary>
        /// Seeks to the given time, drops what the decoder still holds and sets CurrentTime.
        /// </summary>
        public void SeekTime(TimeSpan time)
        {
            lock (r_lock_obj)
            {
                int result = ffmpeg.av_seek_frame(_formatContext, -1, (long)(time.TotalSeconds * ffmpeg.AV_TIME_BASE),
                    ffmpeg.AVSEEK_FLAG_BACKWARD);
                if (result < 0)
                {
                    throw new FFmpegAudioDecodeException(nameof(ffmpeg.av_seek_frame), result);
                }

                ffmpeg.avcodec_flush_buffers(_codecContext);
                _seekTime = time;
                _samplesSinceSeek = 0;
                _dropBeforeSeekTime = true;
                SetTimeNoSeek(time);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposedValue)
            {
                return;
            }

            lock (r_lock_obj)
            {
                var frame = _frame;
                ffmpeg.av_frame_free(&frame);
                _frame = null;

                var packet = _packet;
                ffmpeg.av_packet_free(&packet);
                _packet = null;

                var swrContext = _swrContext;
                ffmpeg.swr_free(&swrContext);
                _swrContext = null;

                var codecContext = _codecContext;
                ffmpeg.avcodec_free_context(&codecContext);
                _codecContext = null;

                var formatContext = _formatContext;
                ffmpeg.avformat_close_input(&formatContext);
                _formatContext = null;

                ffmpeg.av_free(_outputPlanes);
                _outputPlanes = null;

                disposedValue = true;
            }
        }
    }
}
