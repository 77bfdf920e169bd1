/*
 * Runs FFmpegProcessUtils.ConvertAsync, FFmpegProcess and FFmpegCommandBuilder against the ffmpeg
 * binary at /usr/bin/ffmpeg. Each conversion is described by a builder lambda, and optional
 * callbacks follow it in this order: progress percentages, exceptions, and the answer to ffmpeg's
 * overwrite prompt. Output files are checked by opening them with FFmpegAudioDecoder and reading
 * back their sample rate, channels, bit rate or duration. The last test only builds a command
 * string and runs nothing.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FFmpegCSharp.Codec;
using FFmpegCSharp.Commands;
using Xunit;

namespace GamesGraphicsMedia.Tests.FFmpegCSharp
{
    public class ProcessTests
    {
        public ProcessTests()
        {
            // xunit creates a new instance for every test, so this static path is set again before
            // each test runs.
            FFmpegProcessUtils.FFmpegPath = "/usr/bin/ffmpeg";
        }

        [Fact]
        public async Task ConvertAsync_ConvertsWithProgressAndOverwritesWhenAsked()
        {
            using (var folder = new AudioFolder())
            {
                var wav = folder.Sine("a.wav", 2.5);
                var mp3 = folder.File("a.mp3");
                var progress = new ConcurrentQueue<double>();

                // The decoder checks below read these settings back: 22050 Hz, mono, and 64
                // kbit/s, which reads as 64000 bit/s.
                await FFmpegProcessUtils.ConvertAsync(b => b.Input(wav).SetSampleRate(22050).SetChannels(1).SetBitrate(64).Output(mp3),
                    progress.Enqueue);

                // The last lines, read after the process has exited, are in before the task ends.
                Assert.Contains(100.0, progress);
                using (var decoder = new FFmpegAudioDecoder(mp3))
                {
                    Assert.Equal(22050, decoder.SampleRate);
                    Assert.Equal(1, decoder.Channels);
                    Assert.Equal(64000, decoder.BitRate);
                }

                // Declined, the prompt is answered no and the file is kept.
                var declined = FFmpegProcessUtils.ConvertAsync(b => b.Input(wav).Output(mp3), null, null, () => false);
                // The test waits with a timeout rather than awaiting, so a prompt left unanswered
                // fails the test instead of hanging it.
                Assert.True(declined.Wait(TimeSpan.FromSeconds(30)));
                using (var decoder = new FFmpegAudioDecoder(mp3))
                {
                    // The file still has the 22050 Hz of the first conversion, so the declined run
                    // wrote nothing.
                    Assert.Equal(22050, decoder.SampleRate);
                }

                int asked = 0;
                var overwrite = FFmpegProcessUtils.ConvertAsync(b => b.Input(wav).Output(mp3), null, null,
                    () => { Interlocked.Increment(ref asked); return true; });

                // Unanswered, the prompt would keep the process waiting.
                Assert.True(overwrite.Wait(TimeSpan.FromSeconds(30)));
                // Exactly one prompt means exactly one call to the answer callback.
                Assert.Equal(1, asked);
                using (var decoder = new FFmpegAudioDecoder(mp3))
                {
                    // This command sets no rate, so the overwritten file takes the 44100 Hz of the
                    // source sine.
                    Assert.Equal(44100, decoder.SampleRate);
                }

                // A video's progress lines begin with its frame count.
                var video = folder.Make("v.mkv", "-f lavfi -i testsrc=d=2:s=64x48 -f lavfi -i sine=d=2 -shortest");
                var videoProgress = new ConcurrentQueue<double>();
                await FFmpegProcessUtils.ConvertAsync(b => b.Input(video).SetArg("-c", "copy").Output(folder.File("copy.mkv")), videoProgress.Enqueue);
                // With stream copy, at least one report below 100 shows that intermediate progress
                // comes through for a video file as well as the final 100.
                Assert.Contains(videoProgress, p => p < 100);
            }
        }

        [Fact]
        public async Task ConvertAsync_ReportsAFailedConversion()
        {
            using (var folder = new AudioFolder())
            {
                var errors = new ConcurrentQueue<Exception>();
                // The MP3 encoder refuses 12345 Hz, so the run fails; AutoOverwrite keeps a prompt
                // from getting in the way.
                await FFmpegProcessUtils.ConvertAsync(b => b.Input(folder.Sine("a.wav", 1.5)).SetSampleRate(12345).AutoOverwrite().Output(folder.File("a.mp3")),
                    null, errors.Enqueue);

                // The failure reaches the error callback exactly once, and the awaited task still
                // completes without throwing.
                var error = Assert.Single(errors);
                Assert.IsType<FFmpegProcessException>(error);
                // The message is ffmpeg's own closing line for a failed run.
                Assert.Equal("Conversion failed!", error.Message);

                // A command that cannot be built is no conversion.
                await Assert.ThrowsAsync<FileNotFoundException>(() => FFmpegProcessUtils.ConvertAsync(b => b.Output(folder.File("b.mp3"))));
            }
        }

        [Fact]
        public void Process_RunAfterWait_KeepsTheNewRun()
        {
            using (var folder = new AudioFolder())
            {
                var wav = folder.Sine("a.wav", 2.5);
                var started = new ManualResetEventSlim();
                var process = new FFmpegProcess { FFmpegPath = "/usr/bin/ffmpeg" };
                // The first run's last line is still being handled when the next run starts.
                process.ProgressChanged += (s, e) => { if (e.Value == 100) started.Wait(TimeSpan.FromSeconds(1)); };

                process.Run($"-i \"{wav}\" \"{folder.File("b.wav")}\"");
                process.Wait();
                process.Run($"-i \"{wav}\" \"{folder.File("c.wav")}\"");
                started.Set();
                // After the second Wait, the second run's output must be complete, so late events
                // from the first run must neither end nor disturb it.
                process.Wait();

                using (var decoder = new FFmpegAudioDecoder(folder.File("c.wav")))
                {
                    // Durations are in microseconds, so 2500000 is the whole 2.5 s source.
                    Assert.Equal(2500000, decoder.Duration);
                }
            }
        }

        [Fact]
        public void CommandBuilder_BuildsInputsArgumentsAndConcatFilter()
        {
            var command = new FFmpegCommandBuilder()
                .Input("a.wav").Input("b.wav")
                .SetBitrate(128).AutoOverwrite()
                .Concat(StreamType.Audio)
                .Output("out.mp3")
                .BuildCommand();

            // Options appear in call order after all inputs: 128 becomes "128k" under -b:a, and
            // Concat over two audio inputs gives n=2:v=0:a=1 with its [out] label mapped to the
            // output.
            Assert.Equal(@"-i ""a.wav"" -i ""b.wav"" -b:a ""128k"" -y -filter_complex ""[0:a][1:a]concat=n=2:v=0:a=1[out]"" -map ""[out]"" ""out.mp3""", command);
            // Without any Input, BuildCommand throws FileNotFoundException, the same exception
            // that ConvertAsync lets through.
            Assert.Throws<FileNotFoundException>(() => new FFmpegCommandBuilder().Output("out.mp3").BuildCommand());
        }
    }
}
