/*
 * Points FFmpeg.AutoGen at the folder that holds the native FFmpeg libraries, then registers
 * FFmpeg's input and output devices.
 */
using FFmpeg.AutoGen;

namespace FFmpegCSharp.Helpers
{
    public static unsafe class FFmpegLibHelper
    {
        public static void Register(string ffmpegDirectory)
        {
            ffmpeg.RootPath = ffmpegDirectory;
            ffmpeg.avdevice_register_all();
        }
    }
}
