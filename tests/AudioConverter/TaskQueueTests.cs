/*
 * Exercises the worker-thread queue through its public counters and events: how many threads it
 * keeps for waiting jobs, how failing jobs are retried, and how Clear, Stop and Dispose end work.
 * Until spins for up to ten seconds on a condition and fails the assertion on timeout rather than
 * hanging the run.
 */
using System;
using System.Threading;
using AudioConverter.Until;
using TorlaVex.Tool.Enums;
using Xunit;

namespace GamesGraphicsMedia.Tests.AudioConverter
{
    public class TaskQueueTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private static void Until(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, Timeout));

        [Fact]
        public void Threads_GrowToTheBacklogAndShrinkToTheMinimum()
        {
            // With one thread allowed, the first job blocks on the event and holds the only
            // worker. The next three jobs therefore stay waiting: 1 thread and 3 tasks.
            using (var queue = new TaskQueue { MaxThreadCount = 1 })
            using (var release = new ManualResetEventSlim())
            {
                int running = 0;
                TaskAction job = p => { Interlocked.Increment(ref running); release.Wait(); };
                queue.Add(job);
                Until(() => running == 1);
                queue.Add(job);
                queue.Add(job);
                queue.Add(job);
                Assert.Equal(1, queue.CurrentThreadCount);
                Assert.Equal(3, queue.CurrentTaskCount);

                // Raising the maximum starts workers up to the number of waiting jobs (a started
                // worker may retire at once, since running jobs are not waiting ones).
                int most = 0;
                // The handler samples the thread count at each Monitor event. The test expects a
                // peak of 3, the number of waiting jobs, even though the new maximum is 5.
                queue.Monitor += (sender, e) => most = Math.Max(most, queue.CurrentThreadCount);
                queue.MaxThreadCount = 5;
                Assert.Equal(3, most);

                release.Set();
                // Once released, all four jobs complete and the pool falls back to a single
                // thread.
                Until(() => queue.CompletedTaskCount == 4 && queue.CurrentThreadCount == 1);
            }
        }

        [Fact]
        public void FailingJobs_AreRetriedUpToTheirMaxErrorCount()
        {
            using (var queue = new TaskQueue { MaxThreadCount = 1 })
            {
                int failingRuns = 0, flakyRuns = 0;
                // The second argument is the job's max error count. The failing job runs 1 + 1 = 2
                // times. The flaky one fails twice and passes on its third run, which its count of
                // 2 allows.
                var failing = queue.Add(p => { failingRuns++; throw new InvalidOperationException("always"); }, 1);
                var flaky = queue.Add(p => { if (++flakyRuns < 3) throw new InvalidOperationException("again"); }, 2);

                // One worker takes the jobs in order, so the failing one is over when the flaky one completes.
                Until(() => flaky.State == TaskState.Completed);
                Assert.Equal(2, failingRuns);
                Assert.Equal(TaskState.Error, failing.State);
                Assert.Equal("always", failing.Exception.Message);
                Assert.Equal(3, flakyRuns);
                Assert.Null(flaky.Exception);
                // ErrorTaskCount counts failed runs, not jobs: 2 from the failing job plus 2 from
                // the flaky one gives 4.
                Assert.Equal(4, queue.ErrorTaskCount);
                Assert.Equal(1, queue.CompletedTaskCount);
            }
        }

        [Fact]
        public void ClearDropsWaitingJobs_StopAbortsTheRunningOne_AndADisposedQueueTakesNoJob()
        {
            var queue = new TaskQueue { MaxThreadCount = 1 };
            using (var started = new ManualResetEventSlim())
            using (var aborted = new ManualResetEventSlim())
            {
                queue.Add(p =>
                {
                    try
                    {
                        started.Set();
                        // The job sleeps forever, so only an abort can end it. The catch signals
                        // the test, and the runtime rethrows ThreadAbortException when the catch
                        // block ends.
                        Thread.Sleep(System.Threading.Timeout.Infinite);
                    }
                    catch (ThreadAbortException)
                    {
                        aborted.Set();
                    }
                });
                Assert.True(started.Wait(Timeout));
                var waiting = queue.Add(p => { });
                // Clear drops the job that never started, so its State is still Waiting even after
                // Stop.
                queue.Clear();
                Assert.Equal(0, queue.CurrentTaskCount);

                queue.Stop();
                Assert.True(aborted.Wait(Timeout));
                Assert.Equal(0, queue.CurrentThreadCount);
                Assert.Equal(TaskState.Waiting, waiting.State);
            }

            queue.Dispose();
            // Once disposed, the queue throws ObjectDisposedException from Add instead of queuing
            // the job.
            Assert.Throws<ObjectDisposedException>(() => queue.Add(p => { }));
        }

        [Fact]
        public void Dispose_AsTheWorkerTurnsToWait_EndsItWithoutAnUnhandledException()
        {
            // A worker whose job has just ended finds the queue empty and waits on the event; a
            // Dispose in that moment must not leave it a disposed or null event (which would end
            // the test process).
            for (int i = 0; i < 500; i++)
            {
                // Each pass uses a new queue and disposes it right after its only job completes.
                // Repeating 500 times widens the chance of hitting the moment the worker turns to
                // wait.
                var queue = new TaskQueue { MaxThreadCount = 1 };
                queue.Add(p => { });
                Until(() => queue.CompletedTaskCount == 1);
                queue.Dispose();
                Assert.Equal(0, queue.CurrentThreadCount);
            }
            // The pause gives any worker still ending time to fail before the test returns.
            Thread.Sleep(200);
        }
    }
}
