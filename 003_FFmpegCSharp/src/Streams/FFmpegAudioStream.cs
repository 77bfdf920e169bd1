/*
 * Base class for the audio streams: an NAudio WaveStream that also reports its FFmpeg output
 * format and can hand out decoded frames directly. The decode, cut and concat streams derive from
 * it, and the cut and concat streams forward format changes and frame reads to the streams they
 * wrap.
 */
using FFmpeg.AutoGen;
using FFmpegCSharp.Codec;
using NAudio.Wave;

namespace FFmpegCSharp.Streams
{
    public abstract class FFmpegAudioStream : WaveStream, IAudioDecoder
    {
        public abstract int OutputBlockAlign { get; }
        public abstract AVSampleFormat OutputSampleFormat { get; }
        public abstract int OutputSampleRate { get; }
        public abstract int OutputChannels { get; }
        public abstract int OutputAverageBytesPerSecond { get; }
        public abstract long BitRate { get; }
        public abstract unsafe AVDictionary* MetadataPtr { get; }

        public virtual string FileName { get; protected set; }

        public abstract FFmpegAudioStream Clone();
        public virtual void SetOutputFormat(FFmpegAudioDecodeSettings settings)
        {
            SetOutputFormat(settings.OutputSampleRate, settings.OutputChannels, settings.OutputSampleFormat);
        }
        public abstract void SetOutputFormat(int? sampleRate, int? channels, AVSampleFormat? sampleFormat);
        internal abstract void SetOutputFormatToNAudio(int? sampleRate, int? channels, AVSampleFormat? sampleFormat);
        /// <summary>
        /// Uses the NAudio variant, so the copy keeps a format NAudio can play even when the other
        /// stream's format was set through SetOutputFormat.
        /// </summary>
        public virtual void CopyOutputFormatFrom(FFmpegAudioStream stream)
        {
            SetOutputFormatToNAudio(stream.OutputSampleRate, stream.OutputChannels, stream.OutputSampleFormat);
        }

        public virtual bool OutputFormatEquals(FFmpegAudioStream stream)
        {
            // Compares the sample rate, channel count and sample format only.
            return OutputSampleRate == stream.OutputSampleRate && OutputChannels == stream.OutputChannels && OutputSampleFormat == stream.OutputSampleFormat;
        }

        /// <summary>
        /// Returns 0 when no frame is left. The cut stream treats the result as bytesSize divided
        /// by OutputBlockAlign.
        /// </summary>
        public abstract unsafe int ReadNextFrame(byte*** data, out int bytesSize);
    }
}
