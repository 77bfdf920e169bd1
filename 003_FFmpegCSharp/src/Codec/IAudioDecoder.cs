/*
 * Contract for a disposable audio source that reports timing, bit rate and output format, accepts
 * SetOutputFormat, and yields sample buffers one frame at a time.
 */
using System;
using FFmpeg.AutoGen;

namespace FFmpegCSharp.Codec
{
    /// <summary>
    /// 音频解码器
    /// </summary>
    public interface IAudioDecoder:IDisposable
    {
        TimeSpan CurrentTime
        {
            get; set;
        }

        TimeSpan TotalTime { get; }

        long BitRate { get; }

        int OutputAverageBytesPerSecond { get; }

        AVSampleFormat OutputSampleFormat { get; }

        int OutputSampleRate { get; }

        int OutputChannels { get; }

        string FileName { get; }

        void SetOutputFormat(FFmpegAudioDecodeSettings settings);

        unsafe AVDictionary* MetadataPtr { get; }

        /// <summary>
        /// The encoder treats a return of 0 or less as end of input and frees the returned buffer
        /// with av_freep after each positive read.
        /// </summary>
        unsafe int ReadNextFrame(byte*** data, out int bytesSize);
    }
}
