/*
 * Helpers for native FFmpeg data: reading a zero-terminated UTF-8 byte string into a managed
 * string, turning an FFmpeg error code into text through av_strerror, and picking a sample format
 * that a codec accepts. GetFFmpegErrorMessage uses PtrToStringUTF8 to read the text that
 * av_strerror wrote.
 */
using FFmpeg.AutoGen;
using System.Text;

namespace FFmpegCSharp.Helpers
{
    public static unsafe class FFmpegBufferHelper
    {
        public static string PtrToStringUTF8(byte* ptr)
        {
            if (ptr == null)
            {
                return null;
            }

            // Counts the bytes before the first zero byte, which is left out. For example, the
            // bytes 'a', 'b', 0 give a length of 2 and the string "ab".
            int length = 0;
            while (true)
            {
                byte item = ptr[length];
                if (item == default)
                {
                    break;
                }
                length++;
            }

            return Encoding.UTF8.GetString(ptr, length);
        }

        public static string GetFFmpegErrorMessage(int code)
        {
            // The buffer length is the size limit passed to av_strerror, so a longer message is
            // cut to fit 64 bytes.
            var buffer = new byte[64];
            fixed (byte* pBytes = buffer)
            {
                ffmpeg.av_strerror(code, pBytes, (ulong)buffer.Length);
                return PtrToStringUTF8(pBytes)?.Trim();
            }
        }

        public static void SelectSupportedSampleFormat(AVCodec* codec, ref AVSampleFormat sampleFormat)
        {
            for (AVSampleFormat* p = codec->sample_fmts; *p != AVSampleFormat.AV_SAMPLE_FMT_NONE; p++)
            {
                if (*p == sampleFormat)
                {
                    return;
                }
            }
            // If the requested format is not in the codec's list, which ends with
            // AV_SAMPLE_FMT_NONE, the first listed format replaces it through the ref parameter.
            sampleFormat = *codec->sample_fmts;
        }
    }
}
