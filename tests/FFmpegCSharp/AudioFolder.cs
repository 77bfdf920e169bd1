using System;
using System.IO;
using NAudio.Wave;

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
        /// Writes a 44.1 kHz 16-bit stereo sine tone of the given length as a WAV file.
        /// </summary>
        public string Sine(string name, int seconds, int frequency = 440)
        {
            var fileName = File(name);
            using (var writer = new WaveFileWriter(fileName, new WaveFormat(44100, 16, 2)))
            {
                for (int i = 0; i < 44100 * seconds; i++)
                {
                    var sample = (short)(16000 * Math.Sin(2 * Math.PI * frequency * i / 44100));
                    writer.WriteSample(sample / 32768f);
                    writer.WriteSample(sample / 32768f);
                }
            }
            return fileName;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
