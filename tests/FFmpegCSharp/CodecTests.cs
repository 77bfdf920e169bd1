/*
 * Checks FFmpegAudioDecoder and FFmpegAudioEncoder on tones written by AudioFolder. The decoder
 * tests cover conversion to a requested rate, channel count and sample format, seeking, and errors
 * on missing or non-audio files. The encoder tests cover settings, progress reports and tags, and
 * a failure that must leave the given decoder usable. Lengths are checked as output bytes and as
 * Duration in microseconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FFmpeg.AutoGen;
using FFmpegCSharp.Codec;
using FFmpegCSharp.Helpers;
using Xunit;

namespace GamesGraphicsMedia.Tests.FFmpegCSharp
{
    public unsafe class CodecTests
    {
        private static string Tag(FFmpegAudioDecoder decoder, string key)
        {
            var entry = ffmpeg.av_dict_get(decoder.MetadataPtr, key, null, 0);
            return entry == null ? null : FFmpegBufferHelper.PtrToStringUTF8(entry->value);
        }

        [Fact]
        public void Decode_ConvertsToTheOutputFormatAndSeeks()
        {
            using (var folder = new AudioFolder())
            using (var decoder = new FFmpegAudioDecoder(folder.Sine("a.FLAC", 2.7), new FFmpegAudioDecodeSettings
            {
                OutputSampleRate = 22050,
                OutputChannels = 1,
                OutputSampleFormat = AVSampleFormat.AV_SAMPLE_FMT_FLT
            }))
            {
                Assert.Equal(TimeSpan.FromSeconds(2.7), decoder.TotalTime);
                Assert.Equal(44100, decoder.SampleRate);
                Assert.Equal(2, decoder.Channels);
                // 2.7 s at 22050 Hz mono float gives 59535 samples of 4 bytes each, and 22050 × 4
                // bytes per second.
                Assert.Equal(22050 * 4, decoder.OutputAverageBytesPerSecond);
                Assert.Equal(59535 * 4, decoder.BytesLength);

                // The target lies within a FLAC frame, which begins 0.056 s before it.
                decoder.SeekTime(TimeSpan.FromSeconds(2.25));
                // CurrentTime is exactly the target even though decoding starts at the frame. The
                // count of samples after it, 0.45 s × 22050 ≈ 9922, shows that the earlier samples
                // are dropped.
                Assert.Equal(TimeSpan.FromSeconds(2.25), decoder.CurrentTime);

                var data = new FFmpegAudioData();
                var samples = new List<float>();
                while (decoder.ReadNextFrame(ref data))
                {
                    Assert.Equal(22050, data.SampleRate);
                    // In mono float output, each sample is 4 bytes, so Buffer.Length is Samples ×
                    // 4.
                    Assert.Equal(data.Samples * 4, data.Buffer.Length);
                    for (int i = 0; i < data.Buffer.Length; i += 4)
                    {
                        samples.Add(BitConverter.ToSingle(data.Buffer, i));
                    }
                }

                // The last 0.45 s is left, as floats: both channels of the 0.49 tone mixed at -3 dB.
                Assert.InRange(samples.Count, 9922 - 20, 9922 + 20);
                // Two equal channels of 0.49 summed at -3 dB give about 0.49 × 2 × 0.707 ≈ 0.69,
                // inside the range.
                Assert.InRange(samples.Max(), 0.65f, 0.72f);
                Assert.Equal(TimeSpan.FromSeconds(2.7), decoder.CurrentTime);
                // At the end of the stream, ReadNextFrame keeps returning false.
                Assert.False(decoder.ReadNextFrame(ref data));

                // A clone opens the same file, whose extension is in capitals.
                using (var clone = decoder.Clone())
                {
                    Assert.Equal(decoder.BytesLength, clone.BytesLength);
                }
            }
        }

        [Fact]
        public void Decode_RefusesMissingAndNonAudioFiles()
        {
            using (var folder = new AudioFolder())
            {
                Assert.Throws<FileNotFoundException>(() => new FFmpegAudioDecoder(folder.File("none.wav")));

                File.WriteAllText(folder.File("text.wav"), "no audio here");
                // A text file fails in avformat_open_input, and the message ends with FFmpeg's own
                // error text.
                var error = Assert.Throws<FFmpegAudioDecodeException>(() => new FFmpegAudioDecoder(folder.File("text.wav")));
                Assert.StartsWith("avformat_open_input calling failed", error.Message);
                Assert.EndsWith("error msg: Invalid data found when processing input.", error.Message, StringComparison.Ordinal);
            }
        }

        [Fact]
        public void Encode_WavToMp3AndBack_KeepsSettingsAndTags()
        {
            using (var folder = new AudioFolder())
            {
                // The last, partial frame carries only the samples that are left: 110250 frames.
                var source = folder.Sine("a.wav", 2.5);
                // Null settings keep the source format, so the copy stays 16-bit stereo: 2.5 s ×
                // 44100 = 110250 frames of 4 bytes.
                FFmpegAudioEncoder.Encode(source, folder.File("copy.wav"), null);
                using (var decoder = new FFmpegAudioDecoder(folder.File("copy.wav")))
                {
                    Assert.Equal(110250 * 4, decoder.BytesLength);
                }

                var mp3 = folder.File("a.mp3");
                var progress = new List<double>();
                FFmpegAudioEncoder.Encode(source, mp3,
                    new FFmpegAudioEncodeSettings { BitRate = 96000, Channels = 1, SampleRate = 22050 },
                    progress.Add,
                    new AudioInfoItem { Title = "Sine", Artist = "Tester", Collection = "Tones", Time = "2024", Genre = "Test" });

                // progress.Add receives percentages. More than ten updates are expected, ending at
                // exactly 100.
                Assert.True(progress.Count > 10);
                Assert.Equal(100, progress.Last());
                using (var decoder = new FFmpegAudioDecoder(mp3))
                {
                    Assert.Equal(22050, decoder.SampleRate);
                    Assert.Equal(1, decoder.Channels);
                    Assert.Equal(96000, decoder.BitRate);
                    Assert.Equal(new[] { "Sine", "Tester", "Tones", "2024", "Test" },
                        new[] { "title", "artist", "album", "date", "genre" }.Select(k => Tag(decoder, k)));
                }

                var wav = folder.File("back.wav");
                // Converting back to WAV with null settings keeps the MP3's 22050 Hz mono, writes
                // 16-bit samples and carries over the title tag.
                FFmpegAudioEncoder.Encode(mp3, wav, null);
                using (var decoder = new FFmpegAudioDecoder(wav))
                {
                    Assert.Equal(22050, decoder.SampleRate);
                    Assert.Equal(1, decoder.Channels);
                    Assert.Equal(AVSampleFormat.AV_SAMPLE_FMT_S16, decoder.SampleFormat);
                    // 2.5 s to within one MP3 frame of 1152 samples.
                    Assert.InRange(decoder.Duration, 2500000 - 52245, 2500000 + 52245);
                    Assert.Equal("Sine", Tag(decoder, "title"));
                }
            }
        }

        [Fact]
        public void Encode_ToAFileWithoutAContainer_FailsAndLeavesTheDecoderOpen()
        {
            using (var folder = new AudioFolder())
            using (var decoder = new FFmpegAudioDecoder(folder.Sine("a.wav", 1.5)))
            {
                // The unknown extension gives no output container, so the overload that takes an
                // open decoder fails in avformat_alloc_output_context2. The decoder must still
                // read frames afterwards, so a failed encode does not dispose it.
                var error = Assert.Throws<FFmpegAudioEncodeException>(() =>
                    FFmpegAudioEncoder.Encode(decoder, null, folder.File("a.unknown")));
                Assert.StartsWith("avformat_alloc_output_context2 calling failed", error.Message);

                var data = new FFmpegAudioData();
                Assert.True(decoder.ReadNextFrame(ref data));
            }
        }
    }
}
