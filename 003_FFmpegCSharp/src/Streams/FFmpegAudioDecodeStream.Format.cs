/*
 * The other half of FFmpegAudioDecodeStream: the choice of a sample format that NAudio can play.
 */
using FFmpeg.AutoGen;
using NAudio.Wave;

namespace FFmpegCSharp.Streams
{
    public partial class FFmpegAudioDecodeStream
    {
        /// <summary>
        /// Gives the packed form of the format, as NAudio plays interleaved samples only: 8, 16
        /// and 32-bit integers as PCM, floats as IEEE float (doubles narrowed to float); any other
        /// format becomes 16-bit PCM.
        /// </summary>
        private static void GetOutputFormat(AVSampleFormat sampleFormat, out AVSampleFormat outputSampleFormat, out WaveFormatEncoding encoding)
        {
            switch (ffmpeg.av_get_packed_sample_fmt(sampleFormat))
            {
                case AVSampleFormat.AV_SAMPLE_FMT_U8:
                case AVSampleFormat.AV_SAMPLE_FMT_S16:
                case AVSampleFormat.AV_SAMPLE_FMT_S32:
                    outputSampleFormat = ffmpeg.av_get_packed_sample_fmt(sampleFormat);
                    encoding = WaveFormatEncoding.Pcm;
                    break;
                case AVSampleFormat.AV_SAMPLE_FMT_FLT:
                case AVSampleFormat.AV_SAMPLE_FMT_DBL:
                    outputSampleFormat = AVSampleFormat.AV_SAMPLE_FMT_FLT;
                    encoding = WaveFormatEncoding.IeeeFloat;
                    break;
                default:
                    outputSampleFormat = AVSampleFormat.AV_SAMPLE_FMT_S16;
                    encoding = WaveFormatEncoding.Pcm;
                    break;
            }
        }
    }
}
