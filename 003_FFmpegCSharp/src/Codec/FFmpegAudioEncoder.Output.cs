/*
 * The other half of FFmpegAudioEncoder: opens the output container and the encoder that its file
 * name calls for, sets the decoder to the format the encoder accepts, copies the input's metadata,
 * encodes frames with a running pts and frees every native object at the end.
 */
using FFmpeg.AutoGen;
using FFmpegCSharp.Helpers;

namespace FFmpegCSharp.Codec
{
    public partial class FFmpegAudioEncoder
    {
        /// <summary>
        /// Frame size used for encoders that take frames of any size (PCM), which report none.
        /// </summary>
        private const int DefaultFrameSize = 1024;

        /// <summary>
        /// Builds the whole output side from ctx.outputFileName: a container guessed from the name,
        /// that container's default audio encoder, one stream and an opened codec context. It then
        /// opens the file when the format needs one, switches the decoder to the encoder's format
        /// and allocates the FIFO. Each failure throws, and whatever was allocated up to then is
        /// already stored in ctx, where _Free can release it.
        /// </summary>
        private static unsafe void _OpenFile(AudioEncoderContext ctx)
        {
            AVFormatContext* formatContext = null;
            // With no format object and no format name given, FFmpeg guesses the container from
            // the file name's extension.
            int ret = ffmpeg.avformat_alloc_output_context2(&formatContext, null, null, ctx.outputFileName);
            if (ret < 0)
            {
                throw new FFmpegAudioEncodeException(nameof(ffmpeg.avformat_alloc_output_context2), ret);
            }

            ctx.outputFormatContext = formatContext;
            ctx.outputFormat = formatContext->oformat;

            // The encoder is the container's default audio codec, so the file extension decides
            // the codec as well.
            ctx.outputCodec = ffmpeg.avcodec_find_encoder(ctx.outputFormat->audio_codec);
            if (ctx.outputCodec == null)
            {
                throw new FFmpegAudioEncodeException($"No audio encoder found for {ctx.outputFileName}");
            }

            ctx.outputAudioStream = ffmpeg.avformat_new_stream(formatContext, null);
            if (ctx.outputAudioStream == null)
            {
                throw new FFmpegAudioEncodeException("Error called avformat_new_stream");
            }

            var codecContext = ctx.outputCodecContext = ffmpeg.avcodec_alloc_context3(ctx.outputCodec);
            if (codecContext == null)
            {
                throw new FFmpegAudioEncodeException("Error called avcodec_alloc_context3");
            }

            // Each setting left empty falls back to the decoder's output format; the sample format
            // becomes the encoder's first one when the encoder does not take it.
            int sampleRate = ctx.settings.SampleRate ?? ctx.decoder.OutputSampleRate;
            int channels = ctx.settings.Channels ?? ctx.decoder.OutputChannels;
            AVSampleFormat sampleFormat = ctx.settings.SampleFormat ?? ctx.decoder.OutputSampleFormat;
            FFmpegBufferHelper.SelectSupportedSampleFormat(ctx.outputCodec, ref sampleFormat);

            codecContext->sample_rate = sampleRate;
            codecContext->sample_fmt = sampleFormat;
            // The layout is the default one for the channel count, for example 2 gives stereo.
            ffmpeg.av_channel_layout_default(&codecContext->ch_layout, channels);
            if (ctx.settings.BitRate != null)
            {
                codecContext->bit_rate = ctx.settings.BitRate.Value;
            }
            // A time base of 1/sampleRate makes pts count samples: at 44100 Hz a pts of 44100 is
            // one second. Writing the header may change the stream's time base, which is why
            // packets are rescaled in _WriteFrameCore.
            codecContext->time_base = new AVRational { num = 1, den = sampleRate };
            ctx.outputAudioStream->time_base = codecContext->time_base;

            // Containers that keep codec headers in one global place need this flag set before
            // avcodec_open2, so that the encoder puts its extradata there.
            if ((ctx.outputFormat->flags & ffmpeg.AVFMT_GLOBALHEADER) != 0)
            {
                codecContext->flags |= ffmpeg.AV_CODEC_FLAG_GLOBAL_HEADER;
            }

            // Rate, format, layout, bit rate and flags must all be set before this call, because
            // the opened encoder uses them from here on.
            ret = ffmpeg.avcodec_open2(codecContext, ctx.outputCodec, null);
            if (ret < 0)
            {
                throw new FFmpegAudioEncodeException(nameof(ffmpeg.avcodec_open2), ret);
            }

            // This step must follow avcodec_open2: only the opened encoder has its final frame
            // size and extradata for the stream to carry.
            ret = ffmpeg.avcodec_parameters_from_context(ctx.outputAudioStream->codecpar, codecContext);
            if (ret < 0)
            {
                throw new FFmpegAudioEncodeException(nameof(ffmpeg.avcodec_parameters_from_context), ret);
            }

            // Formats flagged AVFMT_NOFILE do their own I/O, so no file is opened for them; _Free
            // checks the same flag before closing.
            if ((ctx.outputFormat->flags & ffmpeg.AVFMT_NOFILE) == 0)
            {
                ret = ffmpeg.avio_open(&formatContext->pb, ctx.outputFileName, ffmpeg.AVIO_FLAG_WRITE);
                if (ret < 0)
                {
                    throw new FFmpegAudioEncodeException(nameof(ffmpeg.avio_open), ret);
                }
            }

            // The decoder hands out samples just as the encoder takes them.
            ctx.decoder.SetOutputFormat(new FFmpegAudioDecodeSettings
            {
                OutputSampleRate = codecContext->sample_rate,
                OutputChannels = codecContext->ch_layout.nb_channels,
                OutputSampleFormat = codecContext->sample_fmt
            });

            // The FIFO starts with room for one sample and grows as samples are written to it.
            ctx.audioFifo = ffmpeg.av_audio_fifo_alloc(codecContext->sample_fmt, codecContext->ch_layout.nb_channels, 1);
            if (ctx.audioFifo == null)
            {
                throw new FFmpegAudioEncodeException("Error called av_audio_fifo_alloc");
            }
        }

        /// <summary>
        /// Allocates the reusable output frame in the encoder's format. It reads the opened codec
        /// context, so it must run after _OpenFile.
        /// </summary>
        private static unsafe void _InitFrame(AudioEncoderContext ctx)
        {
            var codecContext = ctx.outputCodecContext;
            // Encoders that take frames of any size report 0 here, so those get DefaultFrameSize
            // samples per frame.
            if (codecContext->frame_size <= 0)
            {
                codecContext->frame_size = DefaultFrameSize;
            }

            ctx.outputFrame = ffmpeg.av_frame_alloc();
            if (ctx.outputFrame == null)
            {
                throw new FFmpegAudioEncodeException("Error called av_frame_alloc");
            }

            // nb_samples, format and layout must be set before av_frame_get_buffer, which sizes
            // the sample buffers from them.
            ctx.outputFrame->nb_samples = codecContext->frame_size;
            ctx.outputFrame->format = (int)codecContext->sample_fmt;
            ctx.outputFrame->sample_rate = codecContext->sample_rate;
            int ret = ffmpeg.av_channel_layout_copy(&ctx.outputFrame->ch_layout, &codecContext->ch_layout);
            if (ret < 0)
            {
                throw new FFmpegAudioEncodeException(nameof(ffmpeg.av_channel_layout_copy), ret);
            }

            ret = ffmpeg.av_frame_get_buffer(ctx.outputFrame, 0);
            if (ret < 0)
            {
                throw new FFmpegAudioEncodeException(nameof(ffmpeg.av_frame_get_buffer), ret);
            }
        }

        /// <summary>
        /// Copies the input's metadata dictionary into the output container. Flags of 0 let the
        /// copied entries overwrite existing keys.
        /// </summary>
        private static unsafe void _CopyMetadata(AudioEncoderContext ctx)
        {
            int ret = ffmpeg.av_dict_copy(&ctx.outputFormatContext->metadata, ctx.decoder.MetadataPtr, 0);
            if (ret < 0)
            {
                throw new FFmpegAudioEncodeException(nameof(ffmpeg.av_dict_copy), ret);
            }
        }

        /// <summary>
        /// Sends the output frame to the encoder with the running pts, or, with flush, drains the
        /// encoder; the packets it gives are written to the file.
        /// </summary>
        private static unsafe void _WriteFrameCore(AudioEncoderContext ctx, bool flush)
        {
            var codecContext = ctx.outputCodecContext;
            AVFrame* frame = null;
            // pts advances by each frame's sample count. With a frame size of 1152 the frames get
            // pts 0, 1152 and 2304.
            if (!flush)
            {
                frame = ctx.outputFrame;
                frame->pts = ctx.pts;
                ctx.pts += frame->nb_samples;
            }

            // A null frame puts the encoder into draining mode, so flush should be sent only once.
            // Another send after draining returns an error, which throws here.
            int ret = ffmpeg.avcodec_send_frame(codecContext, frame);
            if (ret < 0)
            {
                throw new FFmpegAudioEncodeException(nameof(ffmpeg.avcodec_send_frame), ret);
            }

            while (true)
            {
                ret = ffmpeg.avcodec_receive_packet(codecContext, ctx.outputPacket);
                // EAGAIN means the encoder needs more input, and EOF means draining has finished.
                // Either one ends the loop.
                if (ret == ffmpeg.AVERROR(ffmpeg.EAGAIN) || ret == ffmpeg.AVERROR_EOF)
                    break;
                if (ret < 0)
                {
                    throw new FFmpegAudioEncodeException(nameof(ffmpeg.avcodec_receive_packet), ret);
                }

                ctx.outputPacket->stream_index = ctx.outputAudioStream->index;
                // This moves packet timestamps from the encoder's time base into the stream's,
                // which the muxer may have changed.
                ffmpeg.av_packet_rescale_ts(ctx.outputPacket, codecContext->time_base, ctx.outputAudioStream->time_base);

                // Takes over the packet's data and leaves the packet blank for the next one.
                ret = ffmpeg.av_interleaved_write_frame(ctx.outputFormatContext, ctx.outputPacket);
                if (ret < 0)
                {
                    throw new FFmpegAudioEncodeException(nameof(ffmpeg.av_interleaved_write_frame), ret);
                }
            }

            // Progress is reported once per call, after every packet that was ready has been
            // written.
            OnProgressCallback(ctx);
        }

        /// <summary>
        /// Frees the FIFO, frame, packet and codec context, then closes the file and frees the
        /// container. Each field is set to null once released, and the null checks cover a context
        /// that _OpenFile left only partly set up.
        /// </summary>
        private static unsafe void _Free(AudioEncoderContext ctx)
        {
            if (ctx.audioFifo != null)
            {
                ffmpeg.av_audio_fifo_free(ctx.audioFifo);
                ctx.audioFifo = null;
            }

            var frame = ctx.outputFrame;
            ffmpeg.av_frame_free(&frame);
            ctx.outputFrame = null;

            var packet = ctx.outputPacket;
            ffmpeg.av_packet_free(&packet);
            ctx.outputPacket = null;

            var codecContext = ctx.outputCodecContext;
            ffmpeg.avcodec_free_context(&codecContext);
            ctx.outputCodecContext = null;

            if (ctx.outputFormatContext != null)
            {
                // outputFormat is read only while outputFormatContext is non-null; _OpenFile sets
                // the two together.
                if ((ctx.outputFormat->flags & ffmpeg.AVFMT_NOFILE) == 0)
                {
                    ffmpeg.avio_closep(&ctx.outputFormatContext->pb);
                }
                ffmpeg.avformat_free_context(ctx.outputFormatContext);
                ctx.outputFormatContext = null;
            }

            // The decoder is disposed only when the context was told it owns it.
            if (ctx.disposeDecoder)
            {
                ctx.decoder.Dispose();
            }
        }
    }
}
