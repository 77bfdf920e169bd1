/*
 * Bundles a source stream, encode settings and an output file name, so that Save can encode the
 * source into that file through FFmpegAudioEncoder.Encode in one call.
 */
using FFmpegCSharp.Codec;

namespace FFmpegCSharp.Streams
{
    public class FFmpegAudioStreamEncoder
    {
        public FFmpegAudioStream Source { get; private set; }
        public FFmpegAudioEncodeSettings OutputSettings { get; private set; }
        public string OutputFileName { get; private set; }

        public FFmpegAudioStreamEncoder(FFmpegAudioStream source, FFmpegAudioEncodeSettings settings, string outputFileName)
        {
            Source = source;
            OutputSettings = settings;
            OutputFileName = outputFileName;
        }
        public void Save()
        {
            FFmpegAudioEncoder.Encode(Source, OutputSettings, OutputFileName, null, null);
        }
    }
}
