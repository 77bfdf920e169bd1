/*
 * Runs each audio tool end to end as the main window does. Add builds a task model from FileArgs
 * and asserts that the model accepted the file. Run takes the tool for the type from
 * ToolUsageFactory and awaits StartProcess. Each output is reopened with FFmpegAudioDecoder to
 * check its rate, channels, bit rate, length or tags. Sources are made with the ffmpeg CLI inside
 * a temporary AudioFolder. The picker and progress tests drive their view models directly, the
 * picker over a video cache folder built in the test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AudioConverter.Interface;
using AudioConverter.Model;
using AudioConverter.ViewModel;
using FFmpeg.AutoGen;
using FFmpegCSharp.Codec;
using FFmpegCSharp.Commands;
using FFmpegCSharp.Helpers;
using GamesGraphicsMedia.Tests.FFmpegCSharp;
using TorlaVex.Tool.BiliUtils;
using Xunit;

namespace GamesGraphicsMedia.Tests.AudioConverter
{
    /// <summary>
    /// Each tool of the main window, as MainViewModel drives it: a task built from the added file's
    /// FileArgs, the settings of GetSettings, and the tool from ToolUsageFactory.
    /// </summary>
    public class ToolUsageTests
    {
        public ToolUsageTests()
        {
            // Every test points the process helpers at the system ffmpeg binary, the same one the
            // CLI calls here use.
            FFmpegProcessUtils.FFmpegPath = "/usr/bin/ffmpeg";
        }

        private static AudioProcessTaskModel Add(ToolTypeEnum tool, string file, string customPath = null)
        {
            // Without a custom path, the output is written beside the source; with one, it goes
            // into that folder.
            var model = new AudioProcessTaskModel(new FileArgs
            {
                AudioToolType = tool,
                SourcePath = file,
                SavePathType = customPath == null ? SavePathType.SourceAudioFolder : SavePathType.Custome,
                CustomPath = customPath
            }, out bool isSucceed);
            Assert.True(isSucceed);
            return model;
        }

        private static Task<bool> Run(ToolTypeEnum tool, AudioProcessTaskModel model, SaveSettings settings)
        {
            return ToolUsageFactory.GetToolUsage(tool).StartProcess(model, settings);
        }

        private static FFmpegAudioDecoder Open(string file) => new FFmpegAudioDecoder(file);

        private static unsafe string Tag(FFmpegAudioDecoder decoder, string key)
        {
            // av_dict_get returns null when the container has no such key. The tag test relies on
            // this to show that the source was left without tags.
            var entry = ffmpeg.av_dict_get(decoder.MetadataPtr, key, null, 0);
            return entry == null ? null : FFmpegBufferHelper.PtrToStringUTF8(entry->value);
        }

        [Fact]
        public async Task FormatConversion_WritesTheChosenFormatIntoTheCustomFolder()
        {
            using (var folder = new AudioFolder())
            {
                // The output is expected as out/song.mp3: the name comes from the source and the
                // extension from OutPutExtension.
                var model = Add(ToolTypeEnum.AudioCovertFormat, folder.Sine("song.wav", 3), folder.File("out"));
                Assert.True(await Run(ToolTypeEnum.AudioCovertFormat, model,
                    new SaveSettings { OutPutExtension = ".mp3", BitRate = 96000, SampleRate = 22050, Channels = 1 }));

                using (var decoder = Open(folder.File("out/song.mp3")))
                {
                    Assert.Equal(22050, decoder.SampleRate);
                    Assert.Equal(1, decoder.Channels);
                    Assert.Equal(96000, decoder.BitRate);
                    // The MP3's container adds the encoder's delay and padding.
                    Assert.InRange(decoder.TotalTime.TotalSeconds, 3, 3.1);
                }
            }
        }

        [Fact]
        public async Task ConvertAll_SourcesSharingANameGiveAsManyFiles()
        {
            using (var folder = new AudioFolder())
            {
                // Four sources all named x, each with a different extension, are converted to mp3
                // beside one another at the same time. Four x*.mp3 files must result, so the tool
                // has to choose distinct names rather than overwrite one x.mp3.
                var models = new[] { ".wav", ".flac", ".ogg", ".m4a" }.Select(extension =>
                {
                    var source = folder.File("x" + extension);
                    Process.Start("/usr/bin/ffmpeg", $"-v error -f lavfi -i sine=d=1 \"{source}\"").WaitForExit();
                    return Add(ToolTypeEnum.AudioCovertFormat, source);
                }).ToList();
                var results = await Task.WhenAll(models.Select(model => Run(ToolTypeEnum.AudioCovertFormat, model, new SaveSettings { OutPutExtension = ".mp3", BitRate = 128000 })));

                Assert.All(results, Assert.True);
                Assert.Equal(4, Directory.GetFiles(folder.Path, "x*.mp3").Length);
            }
        }

        [Fact]
        public async Task Segmentation_KeepsTheChosenRangeBesideTheSource()
        {
            using (var folder = new AudioFolder())
            {
                var model = Add(ToolTypeEnum.AudioSegmentation, folder.Sine("song.wav", 4));
                var settings = new SaveSettings { OutPutExtension = ".wav", BitRate = -1 };
                settings.SegmentationSetting.SelectedBeginTime = TimeSpan.FromSeconds(1);
                settings.SegmentationSetting.SelectedEndTime = TimeSpan.FromSeconds(2.5);
                Assert.True(await Run(ToolTypeEnum.AudioSegmentation, model, settings));

                // The output is named song (1).wav because song.wav already exists. The kept range
                // from 1 s to 2.5 s is 1.5 s, so Duration in microseconds must lie between
                // 1,500,000 and 1,550,000.
                using (var decoder = Open(folder.File("song (1).wav")))
                {
                    Assert.InRange(decoder.Duration, 1500000, 1550000);
                }
            }
        }

        [Fact]
        public async Task Merge_JoinsAllTasksIntoOneFileNamedFromTheFirst()
        {
            using (var folder = new AudioFolder())
            {
                var tasks = new[] { Add(ToolTypeEnum.AudioMerge, folder.Sine("first.wav", 3)), Add(ToolTypeEnum.AudioMerge, folder.Sine("second.wav", 2, 880)) };
                // Merge receives the whole task list in one StartProcess call.
                Assert.True(await ToolUsageFactory.GetToolUsage(ToolTypeEnum.AudioMerge).StartProcess(tasks.ToList(), new SaveSettings { OutPutExtension = ".wav", BitRate = -1 }));

                // 3 s plus 2 s gives 5,000,000 microseconds. The name comes from the first task,
                // with (1) added because first.wav already exists.
                using (var decoder = Open(folder.File("first (1).wav")))
                {
                    Assert.InRange(decoder.Duration, 5000000, 5050000);
                }
            }
        }

        [Fact]
        public async Task Compression_LowersTheChosenBitRateByTheLevel()
        {
            using (var folder = new AudioFolder())
            {
                var model = Add(ToolTypeEnum.AudioCompression, folder.Sine("song.wav", 2));
                Assert.True(await Run(ToolTypeEnum.AudioCompression, model,
                    new SaveSettings { OutPutExtension = ".mp3", BitRate = 256000, CompressionLevel = 75 }));

                using (var decoder = Open(folder.File("song.mp3")))
                {
                    // The expected rate is the chosen one lowered by 75 percent: 256000 × 25 / 100
                    // = 64000.
                    Assert.Equal(64000, decoder.BitRate);
                    // The MP3's container adds the encoder's delay and padding.
                    Assert.InRange(decoder.TotalTime.TotalSeconds, 2, 2.1);
                }
            }
        }

        [Fact]
        public async Task VideoToAudio_TakesTheVideosSound()
        {
            using (var folder = new AudioFolder())
            {
                var video = folder.File("clip.mp4");
                // A two-second clip with an MPEG-4 test picture and an AAC sine track; the tool
                // must write out the sound alone as mp3.
                Process.Start("/usr/bin/ffmpeg", $"-v error -f lavfi -i testsrc=d=2:s=64x48 -f lavfi -i sine=d=2 -c:v mpeg4 -c:a aac \"{video}\"").WaitForExit();
                var model = Add(ToolTypeEnum.VideoToAudio, video);
                Assert.True(await Run(ToolTypeEnum.VideoToAudio, model, new SaveSettings { OutPutExtension = ".mp3", BitRate = 128000 }));

                using (var decoder = Open(folder.File("clip.mp3")))
                {
                    // The MP3's container adds the encoder's delay and padding.
                    Assert.InRange(decoder.TotalTime.TotalSeconds, 2, 2.1);
                }
            }
        }

        [Fact]
        public async Task AudioID3_WritesTheTagsIntoACopyNextToTheSource()
        {
            using (var folder = new AudioFolder())
            {
                var source = folder.File("song.mp3");
                // The mp3 source is encoded without tags, so the later null title check shows the
                // tags went only into the copy.
                FFmpegAudioEncoder.Encode(folder.Sine("song.wav", 2), source, new FFmpegAudioEncodeSettings { BitRate = 128000 });
                var model = Add(ToolTypeEnum.AudioID3, source);
                var tags = new AudioInfoItem { Title = "Sine", Artist = "Tester", Collection = "Tones", Time = "2024", Genre = "Test" };
                Assert.True(await Run(ToolTypeEnum.AudioID3, model, new SaveSettings { AudioInfoID3Item = tags }));

                // The copy keeps the source's 128000 bit rate. Title, Artist, Collection, Time and
                // Genre map to the container keys title, artist, album, date and genre.
                using (var decoder = Open(folder.File("song (1).mp3")))
                {
                    Assert.Equal(128000, decoder.BitRate);
                    Assert.Equal(new[] { "Sine", "Tester", "Tones", "2024", "Test" },
                        new[] { "title", "artist", "album", "date", "genre" }.Select(k => Tag(decoder, k)));
                }
                using (var decoder = Open(source))
                {
                    Assert.Null(Tag(decoder, "title"));
                }
            }
        }

        [Fact]
        public async Task Lyric_TurnsSubtitlesIntoLrc()
        {
            using (var folder = new AudioFolder())
            {
                var srt = folder.File("song.srt");
                // Two cues with italic, bold and font markup. The LRC lines must start with the
                // cue start as minutes:seconds.hundredths and keep the text with markup stripped.
                // For example, 00:01,000 becomes [00:01.00] and 00:01:03,250 becomes [01:03.25].
                File.WriteAllText(srt, "1\n00:00:01,000 --> 00:00:02,500\nHello <i>world</i>\n\n2\n00:01:03,250 --> 00:01:04,000\n<font size=\"20\"><b>Second</b> line</font>\n");
                var model = Add(ToolTypeEnum.Lyric, srt);
                Assert.True(await Run(ToolTypeEnum.Lyric, model, new SaveSettings { OutPutExtension = ".mp3" }));

                // Although OutPutExtension is .mp3, the result is read from song.lrc.
                var lines = File.ReadAllLines(folder.File("song.lrc"));
                Assert.Contains("[00:01.00]Hello world", lines);
                Assert.Contains("[01:03.25]Second line", lines);
            }
        }

        [Fact]
        public void AddingAFileThatIsNoAudio_IsRefused()
        {
            using (var folder = new AudioFolder())
            {
                var text = folder.File("notes.mp3");
                // A text file named .mp3 must be refused by both the format and the tag tools, and
                // a missing subtitle file by the lyric tool. Each refusal shows as isSucceed
                // false, not as an exception.
                File.WriteAllText(text, "no audio here");
                foreach (var tool in new[] { ToolTypeEnum.AudioCovertFormat, ToolTypeEnum.AudioID3 })
                {
                    new AudioProcessTaskModel(new FileArgs { AudioToolType = tool, SourcePath = text }, out bool isSucceed);
                    Assert.False(isSucceed);
                }
                new AudioProcessTaskModel(new FileArgs { AudioToolType = ToolTypeEnum.Lyric, SourcePath = folder.File("none.srt") }, out bool lyricFound);
                Assert.False(lyricFound);
            }
        }

        [Fact]
        public void AddFileProgress_CancelledWhileTheLastFileIsAdded_StaysCancelled()
        {
            var progress = new AddFileProgressViewModel { FilePaths = { "a.mp3", "b.mp3" } };
            int closes = 0;
            progress.CloseAction = () => closes++;
            // When the progress text reaches the last file, the handler cancels. The test then
            // expects Result false and exactly one close, so finishing that file must neither
            // override the cancel nor close a second time.
            progress.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(progress.ProgressText) && progress.ProgressText == "b.mp3") progress.CancelCommand.Execute(null);
            };
            progress.LoadedCommand.Execute(null);
            Assert.False(progress.Result);
            Assert.Equal(1, closes);
        }

        [Fact]
        public async Task Bilibili_PicksCachedVideosAndConvertsTheirAudioWithTheFormatsCodec()
        {
            using (var folder = new AudioFolder())
            {
                // The client's cache: a folder per video with its info and the audio stream, whose
                // file starts with nine '0' characters.
                var video = Directory.CreateDirectory(folder.File("cache/123456")).FullName;
                File.WriteAllText(Path.Combine(video, ".videoInfo"), "{\"title\":\"My video\",\"cid\":123456}");
                var m4s = folder.File("audio.m4s");
                Process.Start("/usr/bin/ffmpeg", $"-v error -f lavfi -i sine=d=2 -c:a aac -f mp4 -movflags frag_keyframe+empty_moov \"{m4s}\"").WaitForExit();
                // The audio file gets nine '0' bytes in front of a fragmented MP4 AAC stream made
                // by ffmpeg; the other .m4s file holds only text.
                File.WriteAllBytes(Path.Combine(video, "123456-1-30280.m4s"), System.Text.Encoding.ASCII.GetBytes("000000000").Concat(File.ReadAllBytes(m4s)).ToArray());
                File.WriteAllText(Path.Combine(video, "123456-1-30080.m4s"), "video stream");
                BiliVideoFileInfoHelper.Instance.DownloadPath = folder.File("cache");

                var picker = new AddBiliFileInfoViewModel();
                bool closed = false;
                picker.CloseAction = () => closed = true;
                picker.LoadedCommand.Execute(null);
                // Loading runs in the background, so the test spins until it has ended and found
                // exactly the one video folder.
                Assert.True(SpinWait.SpinUntil(() => !picker.IsLoading && picker.BilibiliVideos.Count == 1, TimeSpan.FromSeconds(10)));
                // IsCheckAll is set before CheckAllCommand runs. After CancelCommand, the test
                // expects the picker to be closed with Result true.
                picker.IsCheckAll = true;
                picker.CheckAllCommand.Execute(null);
                picker.CancelCommand.Execute(null);
                Assert.True(closed && picker.Result);

                var info = BiliVideoFileInfoHelper.Instance.VideoInfos.Single(v => v.IsSelected);
                try
                {
                    // The copied audio is named from the info file's title, with the .m4a
                    // extension.
                    Assert.Equal("My video.m4a", Path.GetFileName(info.AudioFilePath_Copy));
                    var model = Add(ToolTypeEnum.Bilibili, info.AudioFilePath_Copy, folder.Path);
                    model.BilibiliVideo = info;
                    Assert.True(await Run(ToolTypeEnum.Bilibili, model,
                        new SaveSettings { OutPutExtension = ".ogg", BiliM4sToFormat = "libvorbis", BitRate = 128000, SampleRate = 48000 }));

                    using (var decoder = Open(folder.File("My video.ogg")))
                    {
                        Assert.Equal(48000, decoder.SampleRate);
                        Assert.InRange(decoder.Duration, 1950000, 2100000);
                    }
                }
                finally
                {
                    // The copy's directory is removed on its own, even when an assertion fails.
                    Directory.Delete(Path.GetDirectoryName(info.AudioFilePath_Copy), true);
                }
            }
        }

        [Fact]
        public void Bilibili_RefreshOverAnUnreadableCacheEndsTheLoading()
        {
            using (var folder = new AudioFolder())
            {
                // A video whose info file the client has not finished writing.
                var video = Directory.CreateDirectory(folder.File("cache/654321")).FullName;
                // The info file holds truncated JSON. The test only requires IsLoading to return
                // to false within ten seconds, so a parse failure must not leave the picker
                // loading forever.
                File.WriteAllText(Path.Combine(video, ".videoInfo"), "{\"title\":");
                File.WriteAllText(Path.Combine(video, "654321-1-30280.m4s"), "audio stream");
                BiliVideoFileInfoHelper.Instance.DownloadPath = folder.File("cache");

                var picker = new AddBiliFileInfoViewModel();
                picker.RefreshCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => !picker.IsLoading, TimeSpan.FromSeconds(10)));
            }
        }
    }
}
