/*
 * Checks the streams that decode, cut and join audio, and the editor that applies undoable
 * transactions, using sine files in four formats that AudioFolder makes for each test. The streams
 * form chains: FFmpegAudioDecodeStream decodes a file, FFmpegAudioCutStream or
 * FFmpegAudioConcatStream wraps decode streams, and FFmpegAudioStreamEncoder.Save drains a chain
 * into a file. Lengths come back from FFmpegAudioDecoder.Duration in microseconds. The tests
 * assert exact byte and microsecond counts where the format allows, and use AssertNear where MP3
 * framing blurs the length.
 */
using System;
using System.Linq;
using FFmpegCSharp.Codec;
using FFmpegCSharp.Editors;
using FFmpegCSharp.Editors.Trans;
using FFmpegCSharp.Streams;
using Xunit;

namespace GamesGraphicsMedia.Tests.FFmpegCSharp
{
    public class StreamTests
    {
        /// <summary>
        /// Opens the file only to read its duration in microseconds; callers multiply by 10 when
        /// they need TimeSpan ticks.
        /// </summary>
        private static long DurationOf(string fileName)
        {
            using (var decoder = new FFmpegAudioDecoder(fileName))
            {
                return decoder.Duration;
            }
        }

        /// <summary>
        /// Checks a length to within one MP3 frame (1152 samples at 44.1 kHz), the coarsest frame
        /// of the sources.
        /// </summary>
        private static void AssertNear(double seconds, TimeSpan time)
        {
            // 1152 / 44100 is about 0.0261 s on each side, so AssertNear(2.3, t) accepts roughly
            // 2.2739 to 2.3261 s.
            Assert.InRange(time.TotalSeconds, seconds - 1152 / 44100.0, seconds + 1152 / 44100.0);
        }

        [Fact]
        public void CutAndConcat_ReadAndSaveTheirLengths()
        {
            using (var folder = new AudioFolder())
            {
                var wav = folder.Sine("a.wav", 2.5);
                var flac = folder.Sine("c.flac", 2.7, 660);
                var ogg = folder.Sine("d.ogg", 2.9, 880);
                var mp3 = folder.Sine("b.mp3", 3.3, 550);

                using (var cut = new FFmpegAudioCutStream(new FFmpegAudioDecodeStream(flac), TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(2.7)))
                {
                    Assert.Equal(TimeSpan.FromSeconds(0.7), cut.TotalTime);
                    // At 176400 bytes per second, the cut runs from byte 352800 to 476279, which
                    // is 123479 bytes, or 30869 whole 4-byte blocks.
                    var buffer = new byte[10000];
                    long read = 0;
                    // The loop reads until Read returns 0, which marks the end of the cut.
                    for (int n; (n = cut.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        read += n;
                    }
                    // (long)(2.7 * 176400) is 476279, so the cut ends one block before 2.7 s.
                    Assert.Equal(30869 * 4, read);

                    // Save drains the cut into a WAV; the file's duration is read only after the
                    // using block has closed the cut.
                    new FFmpegAudioStreamEncoder(cut, null, folder.File("cut.wav")).Save();
                }
                // The same 30869 blocks, 0.699977 s.
                Assert.Equal(699977, DurationOf(folder.File("cut.wav")));

                // The MP3's container tells 3.344 s, its audio ends at 3.3 s.
                using (var cut = new FFmpegAudioCutStream(new FFmpegAudioDecodeStream(mp3), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3.3)))
                {
                    // TotalTime is the end minus the start, 3.3 − 1 = 2.3 s.
                    Assert.Equal(TimeSpan.FromSeconds(2.3), cut.TotalTime);
                    new FFmpegAudioStreamEncoder(cut, null, folder.File("cut-mp3.wav")).Save();
                }
                // TimeSpan ticks are 100 ns, so microseconds times 10 gives ticks.
                AssertNear(2.3, TimeSpan.FromTicks(DurationOf(folder.File("cut-mp3.wav")) * 10));

                // The WAV's frames of 1024 samples hold the cut's end, 1 s.
                using (var cut = new FFmpegAudioCutStream(new FFmpegAudioDecodeStream(wav), TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(1)))
                {
                    new FFmpegAudioStreamEncoder(cut, null, folder.File("cut-wav.wav")).Save();
                }
                // 500000 µs exactly, so a cut from 0.5 to 1 s in the WAV keeps whole samples at
                // both ends.
                Assert.Equal(500000, DurationOf(folder.File("cut-wav.wav")));

                int opened = 0;
                // The counter shows that the concat stream enumerates the sequence in its
                // constructor and opens all four decoders there, not as reading reaches them.
                using (var concat = new FFmpegAudioConcatStream(new[] { wav, flac, ogg, mp3 }.Select(f => { opened++; return new FFmpegAudioDecodeStream(f); })))
                {
                    Assert.Equal(4, opened);
                    // TotalTime adds up the container lengths: 2.5 + 2.7 + 2.9 = 8.1 s, plus the
                    // 3.344 s of the MP3.
                    Assert.Equal(TimeSpan.FromSeconds(8.1 + 3.344), concat.TotalTime);
                    new FFmpegAudioStreamEncoder(concat, null, folder.File("concat.wav")).Save();
                }
                // The whole MP3 follows the 8.1 s, from its first sample.
                Assert.Equal(8100000 + 3300000, DurationOf(folder.File("concat.wav")));

                // 3.5 hours in the WAV's format are more than 2 GB, read like any other source.
                var hours = folder.Make("hours.flac", "-f lavfi -i anullsrc=r=1000:cl=mono -t 12600");
                using (var concat = new FFmpegAudioConcatStream(new[] { wav, hours }.Select(f => new FFmpegAudioDecodeStream(f))))
                {
                    // At 176400 B/s, 12600 s is 2222640000 bytes, above Int32.MaxValue; the seek
                    // lands on the first byte of the second source, and the read must still fill
                    // all 4096 bytes.
                    concat.Position = concat.SourceStreams[0].Length;
                    Assert.Equal(4096, concat.Read(new byte[4096], 0, 4096));
                }
            }
        }

        [Fact]
        public void Editor_DoUndoRedoReset()
        {
            using (var folder = new AudioFolder())
            using (var editor = new FFmpegAudioEditor { TempAudioDirectory = folder.File("temp") })
            {
                var wav = folder.Sine("a.wav", 2.5, 880);
                var flac = folder.Sine("c.flac", 2.7, 660);
                editor.Load(folder.Sine("b.mp3", 3.3, 550));
                // The loaded length is kept so that Undo and Reset can be compared with it
                // exactly.
                var loaded = editor.TotalTime;

                // The cut keeps 1 to 2.2 s, which is 1.2 s.
                editor.Do(new CutAudioTransaction(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2.2)));
                AssertNear(1.2, editor.TotalTime);
                Assert.True(editor.CanUndo);

                editor.Undo();
                Assert.Equal(loaded, editor.TotalTime);
                Assert.True(editor.CanRedo);

                editor.Redo();
                AssertNear(1.2, editor.TotalTime);

                editor.Reset();
                Assert.Equal(loaded, editor.TotalTime);
                // Reset empties both the undo and the redo history.
                Assert.False(editor.CanUndo || editor.CanRedo);

                // Deleting 1 to 2 s from the 3.3 s of audio leaves 2.3 s.
                editor.Do(new DeleteRangeAudioTransaction(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2)));
                AssertNear(2.3, editor.TotalTime);

                // Inserting the 2.5 s WAV gives 2.3 + 2.5 = 4.8 s.
                editor.Do(new InsertAudioTransaction(TimeSpan.FromSeconds(1), wav));
                AssertNear(4.8, editor.TotalTime);

                // Replacing 0 to 1 s with the 2.7 s FLAC gives 4.8 − 1 + 2.7 = 6.5 s.
                editor.Do(new ReplaceAudioTransaction(TimeSpan.Zero, TimeSpan.FromSeconds(1), flac));
                AssertNear(6.5, editor.TotalTime);

                editor.Undo();
                AssertNear(4.8, editor.TotalTime);
                editor.Undo();
                AssertNear(2.3, editor.TotalTime);

                // After two undos the saved file is 2.3 s, so Save writes the current point in the
                // history, not the latest edit.
                editor.Save(folder.File("saved.wav"));
                AssertNear(2.3, TimeSpan.FromTicks(DurationOf(folder.File("saved.wav")) * 10));
            }
        }
    }
}
