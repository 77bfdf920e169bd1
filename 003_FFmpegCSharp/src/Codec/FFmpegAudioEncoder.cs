/*
 * Encodes audio from an IAudioDecoder into an output file through FFmpeg, keeping every native
 * handle for one run in a context object created per call. _Encode checks its arguments and fills
 * that context, then calls the steps in a fixed order: open the output, allocate the packet and
 * frame, copy metadata and optionally set the given tags, write the header, pump the samples, and
 * write the trailer. Cleanup runs in finally whether or not a step throws. Samples pass from the
 * decoder through an audio FIFO, which is drained in frame_size chunks, and any shorter remainder
 * is flushed at the end. Progress is a percentage computed from ctx.pts.
 */
using System;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;

namespace FFmpegCSharp.Codec
{
    public partial class FFmpegAudioEncoder
    {
        /// <summary>
        /// Mutable state shared by all the static helper steps of one encode; _Encode creates a new
        /// instance for each call.
        /// </summary>
        private unsafe class AudioEncoderContext
        {
            public string inputFileName;
            public string outputFileName;

            public FFmpegAudioEncodeSettings settings;

            public IAudioDecoder decoder;

            public AVFormatContext* outputFormatContext;

            public AVOutputFormat* outputFormat;

            public AVCodec* outputCodec;

            public AVStream* outputAudioStream;

            public AVCodecContext* outputCodecContext;

            public AVFrame* outputFrame;

            public AVPacket* outputPacket;

            /// <summary>
            /// Buffers samples between the decoder's own frame sizes and the encoder's frame_size.
            /// </summary>
            public AVAudioFifo* audioFifo = null;

            /// <summary>
            /// Running sample position; OnProgressCallback divides it by the decoder's output
            /// sample rate to get the number of seconds encoded.
            /// </summary>
            public long pts;

            /// <summary>
            /// The file-name overload, which builds its own decoder, sets this to true; the
            /// overload that takes a caller's decoder sets it to false.
            /// </summary>
            public bool disposeDecoder;
            public Action<double> progressCallback;
            /// <summary>
            /// Last value passed to progressCallback, kept so that a repeated rounded value is not
            /// reported twice.
            /// </summary>
            public double progress;
        }

        /// <summary>
        /// Turns pts into a percentage with one decimal place and invokes the callback only when
        /// the value changes; completed forces 100. Example: pts 441000 at 44100 Hz over a 20 s
        /// track gives 10 / 20 = 0.5, which is reported as 50.
        /// </summary>
        private static void OnProgressCallback(AudioEncoderContext ctx, bool completed = false)
        {
            if (ctx.progressCallback == null)
                return;

            double newProgress = 0;

            if (completed)
            {
                newProgress = 100;
            }
            else
            {
                // While encoding is running the fraction is capped at 0.99, so 100 appears only
                // through the completed call.
                double fraction = ctx.pts / (double)ctx.decoder.OutputSampleRate / ctx.decoder.TotalTime.TotalSeconds;

                if (fraction < 0)
                {
                    fraction = 0;
                }
                else if (fraction >= 1)
                {
                    fraction = 0.99;
                }

                newProgress = Math.Round(fraction * 100.0, 1);
            }

            // Because progress starts at 0, a computed value of 0 is never reported.
            if (newProgress != ctx.progress)
            {
                ctx.progress = newProgress;

                ctx.progressCallback.Invoke(ctx.progress);
            }
        }

        private static void _Encode(IAudioDecoder decoder,
            FFmpegAudioEncodeSettings settings,
            string outputFileName,
            bool disposeDecoder,
            Action<double> progressCallback = null,
            AudioInfoItem audioID3Info = null)
        {
            if (decoder == null)
            {
                throw new ArgumentNullException(nameof(decoder));
            }

            if (string.IsNullOrWhiteSpace(outputFileName))
            {
                throw new ArgumentException(nameof(outputFileName));
            }

            AudioEncoderContext ctx = new AudioEncoderContext();

            ctx.settings = settings ?? new FFmpegAudioEncodeSettings();
            ctx.decoder = decoder;
            ctx.disposeDecoder = disposeDecoder;
            ctx.inputFileName = decoder.FileName;
            ctx.outputFileName = outputFileName;
            ctx.progressCallback = progressCallback;

            try
            {
                // The header can only be written once the output and its metadata are set up, and
                // the trailer only after all frames, including the final flush, have been written.
                _OpenFile(ctx);
                _InitPacket(ctx);
                _InitFrame(ctx);
                _CopyMetadata(ctx);

                // The tag dictionary replaces the context's metadata pointer, so this step must
                // come after _CopyMetadata for the tags to take effect.
                if (audioID3Info != null)
                {
                    _WriteMetadata(ctx, audioID3Info);
                }

                _WriteHeader(ctx);
                _WriteFrameLoop(ctx);
                _WriteTrailer(ctx);

                // Reports 100 only after the trailer has been written successfully.
                OnProgressCallback(ctx, true);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on success and on any exception from the steps above, so cleanup happens
                // even when opening or writing fails partway.
                _Free(ctx);
            }
        }

        /// <summary>
        /// Encodes from a decoder the caller supplies and passes disposeDecoder as false.
        /// </summary>
        public static void Encode(IAudioDecoder decoder,
            FFmpegAudioEncodeSettings settings,
            string outputFileName,
            Action<double> progressCallback = null,
            AudioInfoItem audioID3Info = null)
        {
            _Encode(decoder, settings, outputFileName, false, progressCallback,audioID3Info);
        }

        /// <summary>
        /// Builds an FFmpegAudioDecoder for the input file and passes disposeDecoder as true,
        /// because no caller holds that decoder.
        /// </summary>
        public static void Encode(string inputFileName,
            string outputFileName,
            FFmpegAudioEncodeSettings settings,
            Action<double> progressCallback = null,
            AudioInfoItem audioID3Info = null)
        {
            _Encode(new FFmpegAudioDecoder(inputFileName), settings, outputFileName, true, progressCallback, audioID3Info);
        }

        private static unsafe void _InitPacket(AudioEncoderContext ctx)
        {
            // A null result from av_packet_alloc means the allocation failed.
            ctx.outputPacket = ffmpeg.av_packet_alloc();

            if (ctx.outputPacket == null)
            {
                throw new FFmpegAudioEncodeException("Error called av_packet_alloc");
            }
        }

        /// <summary>
        /// Builds a new dictionary under FFmpeg's standard keys, mapping Collection to album and
        /// Time to date; av_dict_set with a null value adds no entry, so null properties produce no
        /// tag.
        /// </summary>
        private static unsafe void _WriteMetadata(AudioEncoderContext ctx, AudioInfoItem audioInfo)
        {
            AVDictionary* metadata = null;

            ffmpeg.av_dict_set(&metadata, "title", audioInfo.Title, 0);
            ffmpeg.av_dict_set(&metadata, "artist", audioInfo.Artist, 0);
            ffmpeg.av_dict_set(&metadata, "album", audioInfo.Collection, 0);
            ffmpeg.av_dict_set(&metadata, "date", audioInfo.Time, 0);
            ffmpeg.av_dict_set(&metadata, "genre", audioInfo.Genre, 0);

            ctx.outputFormatContext->metadata = metadata;
        }

        private static unsafe void _WriteHeader(AudioEncoderContext ctx)
        {
            var ret = ffmpeg.avformat_write_header(ctx.outputFormatContext, null);

            if (ret < 0)
            {
                throw new FFmpegAudioEncodeException(nameof(ffmpeg.avformat_write_header), ret);
            }
        }

        private static unsafe void _WriteTrailer(AudioEncoderContext ctx)
        {
            var ret = ffmpeg.av_write_trailer(ctx.outputFormatContext);

            if (ret < 0)
            {
                throw new FFmpegAudioEncodeException(nameof(ffmpeg.av_write_trailer), ret);
            }
        }

        /// <summary>
        /// Alternates between filling the FIFO from the decoder until it holds at least one encoder
        /// frame and draining full frames to _WriteFrameCore. Example: with frame_size 1152 and
        /// 1024 samples per read, the second read brings the FIFO to 2048, one frame is drained,
        /// and 896 samples stay in the FIFO. Once the decoder returns 0 or less, the leftover
        /// samples go out as a short frame, and a call with true flushes the encoder.
        /// </summary>
        private static unsafe void _WriteFrameLoop(AudioEncoderContext ctx)
        {
            int ret = 0;

            byte* data = null;
            // ReadNextFrame receives the address of this pointer to the local data pointer so it
            // can hand back a buffer; av_freep frees that buffer and resets data to null after
            // each copy into the FIFO.
            byte** readBuffer = &data;

            int readCount = 0;
            while (true)
            {
                while ((readCount = ctx.decoder.ReadNextFrame(&readBuffer, out _)) > 0)
                {
                    ffmpeg.av_audio_fifo_write(ctx.audioFifo, (void**)readBuffer,
                        readCount);

                    ffmpeg.av_freep(readBuffer);

                    if (ffmpeg.av_audio_fifo_size(ctx.audioFifo) >= ctx.outputCodecContext->frame_size)
                        break; //  写到音频缓冲区中的帧足够了
                }

                while (ffmpeg.av_audio_fifo_size(ctx.audioFifo) >=
                       ctx.outputCodecContext->frame_size)
                {
                    ret = ffmpeg.av_audio_fifo_read(ctx.audioFifo, (void**)ctx.outputFrame->extended_data,
                        ctx.outputFrame->nb_samples);
                    if (ret >= 0)
                    {
                        _WriteFrameCore(ctx, false);
                    }
                }

                // readCount keeps the decoder's last result, so the outer loop ends only when the
                // decoder runs dry, not when the inner loop stopped early on a full FIFO.
                if (readCount <= 0)
                    break;
            }

            while (ffmpeg.av_audio_fifo_size(ctx.audioFifo) > 0)
            {
                ret = ffmpeg.av_audio_fifo_read(ctx.audioFifo, (void**)ctx.outputFrame->extended_data,
                    ctx.outputFrame->nb_samples);
                if (ret >= 0)
                {
                    // The last read can be shorter than a frame, so nb_samples is set to the
                    // number of samples actually read.
                    ctx.outputFrame->nb_samples = ret;
                    _WriteFrameCore(ctx, false);
                }
            }

            // true marks the flush call, made once no samples are left in the FIFO.
            _WriteFrameCore(ctx, true);
        }
    }
}
