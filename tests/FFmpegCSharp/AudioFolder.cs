using System;
using System.Diagnostics;
using System.IO;

namespace GamesGraphicsMedia.Tests.FFmpegCSharp
{
    /// <summary>
    /// A temporary folder for the tests' audio, deleted on Dispose.
    /// </summary>
    internal sealed class AudioFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ffmpegcsharp-" + Guid.NewGuid().ToString("N"));

        public AudioFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        /// <summary>
        /// Writes a 44.1 kHz 16-bit stereo sine tone of the given length with the ffmpeg CLI, in the
        /// format of the name's extension.
        /// </summary>
        public string Sine(string name, double seconds, int frequency = 440)
        {
            var tone = $"0.49*sin({frequency}*2*PI*t)";
            return Make(name, FormattableString.Invariant($"-f lavfi -i aevalsrc={tone}|{tone}:s=44100:d={seconds},aformat=sample_fmts=s16"));
        }

        /// <summary>
        /// Writes the named file with the ffmpeg CLI from the given inputs and options.
        /// </summary>
        public string Make(string name, string inputs)
        {
            var fileName = File(name);
            Process.Start("/usr/bin/ffmpeg", $"-nostdin -v error {inputs} \"{fileName}\"").WaitForExit();
            return fileName;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
