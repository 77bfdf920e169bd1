/*
 * Drives one FFmpegAudioPlayer through a whole play cycle on sine files that AudioFolder makes,
 * and records every StateChanged and CurrentTimeChanged report in concurrent queues that the test
 * thread reads afterwards. The time handler sets a manual-reset event once the reported time
 * reaches TotalTime, and the test waits on that event for the natural end. The same player is then
 * loaded with an MP3 whose audio is shorter than its container, and finally disposed while
 * playing. Each run keeps the same order: Load, a seek through CurrentTime, then Play.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using FFmpegCSharp.Players;
using Xunit;

namespace GamesGraphicsMedia.Tests.FFmpegCSharp
{
    public class PlayerTests
    {
        [Fact]
        public void Player_PlaysPausesStopsAndStopsAtTheEnd()
        {
            using (var folder = new AudioFolder())
            using (var player = new FFmpegAudioPlayer())
            {
                var states = new ConcurrentQueue<AudioPlayState>();
                var times = new ConcurrentQueue<TimeSpan>();
                var ended = new ManualResetEventSlim();
                player.StateChanged += (s, e) => states.Enqueue(e.State);
                player.CurrentTimeChanged += (s, e) =>
                {
                    times.Enqueue(e.CurrentTime);
                    // The comparison is >= rather than ==, so a last report that lands past
                    // TotalTime still ends the wait.
                    if (e.CurrentTime >= player.TotalTime)
                    {
                        ended.Set();
                    }
                };

                player.Load(folder.Sine("d.ogg", 2.9));
                Assert.Equal(TimeSpan.FromSeconds(2.9), player.TotalTime);
                Assert.Equal(2, player.Channels);
                Assert.Equal(44100, player.SampleRate);

                // Play and Pause run back to back with no wait between them, so State must already
                // be Pause when Pause returns.
                player.Play();
                player.Pause();
                Assert.Equal(AudioPlayState.Pause, player.State);
                player.Stop();
                Assert.Equal(AudioPlayState.Stop, player.State);

                // A seek while stopped; starting at 2 s leaves 0.9 s to play, and the 20 s timeout
                // only guards against a hang.
                player.CurrentTime = TimeSpan.FromSeconds(2);
                var watch = Stopwatch.StartNew();
                player.Play();
                Assert.True(ended.Wait(TimeSpan.FromSeconds(20)));
                // The device takes the last 0.9 s of audio in real time.
                Assert.True(watch.Elapsed > TimeSpan.FromMilliseconds(700));
                // The end event comes from a time report, and the switch to Stop may follow it, so
                // the test spins until State is Stop instead of asserting at once.
                Assert.True(SpinWait.SpinUntil(() => player.State == AudioPlayState.Stop, TimeSpan.FromSeconds(5)));

                // Exactly five state reports are expected, and a missing or duplicate one fails
                // here; the seek while stopped raises no state change.
                Assert.Equal(new[] { AudioPlayState.Play, AudioPlayState.Pause, AudioPlayState.Stop, AudioPlayState.Play, AudioPlayState.Stop },
                    states.ToArray());
                Assert.Equal(TimeSpan.FromSeconds(2.9), times.Last());

                // The MP3's audio ends at 3.3 s, before its container's 3.344 s.
                player.Load(folder.Sine("b.mp3", 3.3));
                // The event is still set from the first file's end, so it is reset to make the
                // wait below cover this file only.
                ended.Reset();
                player.CurrentTime = TimeSpan.FromSeconds(2.8);
                player.Play();
                Assert.True(ended.Wait(TimeSpan.FromSeconds(20)));
                Assert.True(SpinWait.SpinUntil(() => player.State == AudioPlayState.Stop, TimeSpan.FromSeconds(5)));
                // The last report is compared with TotalTime rather than 3.3 s, so it must equal
                // whatever length the player gives the MP3.
                Assert.Equal(player.TotalTime, times.Last());

                // Disposed while it plays, the player reports no more.
                player.CurrentTime = TimeSpan.Zero;
                player.Play();
                player.Dispose();
                // The count is taken right after Dispose, and it must not change during the 300 ms
                // that follow.
                int reported = times.Count;
                Thread.Sleep(300);
                Assert.Equal(reported, times.Count);
            }
        }
    }
}
