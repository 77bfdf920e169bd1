using System;
using FFmpegCSharp.Codec;
using FFmpegCSharp.Editors;
using FFmpegCSharp.Editors.Trans;
using FFmpegCSharp.Streams;
using Xunit;

namespace GamesGraphicsMedia.Tests.FFmpegCSharp
{
    public class StreamTests
    {
        private static long DurationOf(string fileName)
        {
            using (var decoder = new FFmpegAudioDecoder(fileName))
            {
                return decoder.Duration;
            }
        }

        [Fact]
        public void CutAndConcat_ReadAndSaveTheirLengths()
        {
            using (var folder = new AudioFolder())
            {
                var four = folder.Sine("four.wav", 4);
                var two = folder.Sine("two.wav", 2, 880);

                using (var cut = new FFmpegAudioCutStream(new FFmpegAudioDecodeStream(four), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3)))
                {
                    Assert.Equal(TimeSpan.FromSeconds(2), cut.TotalTime);
                    var buffer = new byte[10000];
                    long read = 0;
                    for (int n; (n = cut.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        read += n;
                    }
                    Assert.Equal(2 * 176400, read);

                    new FFmpegAudioStreamEncoder(cut, null, folder.File("cut.wav")).Save();
                }
                Assert.InRange(DurationOf(folder.File("cut.wav")), 2000000, 2050000);

                using (var concat = new FFmpegAudioConcatStream(new[] { new FFmpegAudioDecodeStream(four), new FFmpegAudioDecodeStream(two) }))
                {
                    Assert.Equal(TimeSpan.FromSeconds(6), concat.TotalTime);
                    new FFmpegAudioStreamEncoder(concat, null, folder.File("concat.wav")).Save();
                }
                Assert.InRange(DurationOf(folder.File("concat.wav")), 6000000, 6050000);
            }
        }

        [Fact]
        public void Editor_DoUndoRedoReset()
        {
            using (var folder = new AudioFolder())
            using (var editor = new FFmpegAudioEditor { TempAudioDirectory = folder.File("temp") })
            {
                var two = folder.Sine("two.wav", 2, 880);
                editor.Load(folder.Sine("four.wav", 4));

                editor.Do(new CutAudioTransaction(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3)));
                Assert.Equal(TimeSpan.FromSeconds(2), editor.TotalTime);
                Assert.True(editor.CanUndo);

                editor.Undo();
                Assert.Equal(TimeSpan.FromSeconds(4), editor.TotalTime);
                Assert.True(editor.CanRedo);

                editor.Redo();
                Assert.Equal(TimeSpan.FromSeconds(2), editor.TotalTime);

                editor.Reset();
                Assert.Equal(TimeSpan.FromSeconds(4), editor.TotalTime);
                Assert.False(editor.CanUndo || editor.CanRedo);

                editor.Do(new DeleteRangeAudioTransaction(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2)));
                Assert.Equal(TimeSpan.FromSeconds(3), editor.TotalTime);

                editor.Do(new InsertAudioTransaction(TimeSpan.FromSeconds(1), two));
                Assert.Equal(TimeSpan.FromSeconds(5), editor.TotalTime);

                editor.Do(new ReplaceAudioTransaction(TimeSpan.Zero, TimeSpan.FromSeconds(1), two));
                Assert.Equal(TimeSpan.FromSeconds(6), editor.TotalTime);

                editor.Undo();
                Assert.Equal(TimeSpan.FromSeconds(5), editor.TotalTime);
                editor.Undo();
                Assert.Equal(TimeSpan.FromSeconds(3), editor.TotalTime);
            }
        }
    }
}
