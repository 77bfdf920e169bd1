/*
 * Drives the file download helper against hand-written HTTP replies from a TcpListener on
 * loopback, bound to port 0 so the system picks a free port. Serve answers one request per call,
 * so a test that needs two requests starts two Serve tasks on the same listener. NewHelper records
 * every state change in order, under a lock, because the events may come from other threads. Each
 * test compares that record with its expected sequence: Starting, optionally Downloading, and then
 * Completed, Error, or Stopping and Stopped. Each test saves into a fresh GUID-named temp path,
 * and the tests that create a folder there delete it at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TorlaVex.AppCommon.Helpers;
using TorlaVex.AppCommon.Helpers.Impls;
using Xunit;

namespace GamesGraphicsMedia.Tests.AppCommon
{
    public class FileDownloadHelperTests
    {
        // Serves one GET on 127.0.0.1: the headers and the first half of the body, then the rest
        // once releaseRest is set (or the connection closes unfinished when it times out); a
        // client that has gone by then is no error. Without withLength the body's end is the close.
        private static Task Serve(TcpListener listener, byte[] body, ManualResetEventSlim releaseRest, bool withLength = true)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        // Header lines are read up to the blank line that ends the request, and
                        // ReadLine's null at end of stream also ends the loop. A GET has no body,
                        // so nothing after the headers is lost.
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        var head = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\n{(withLength ? $"Content-Length: {body.Length}\r\n" : "")}Connection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        // The halves are split by integer division: for 200000 bytes, each write
                        // sends 100000. For an odd length, the second write carries the extra
                        // byte.
                        stream.Write(body, 0, body.Length / 2);
                        // Waits at most 20 s. On a timeout the using blocks close the connection
                        // with only half the body sent.
                        if (releaseRest.Wait(TimeSpan.FromSeconds(20)))
                        {
                            stream.Write(body, body.Length / 2, body.Length - body.Length / 2);
                        }
                    }
                }
                catch (IOException)
                {
                }
            });
        }

        private static (FileDownloadHelper helper, List<FileDownloadState> states) NewHelper()
        {
            var helper = new FileDownloadHelper();
            var states = new List<FileDownloadState>();
            helper.FileDownloadStateChanged += (s, e) => { lock (states) states.Add(e.State); };
            return (helper, states);
        }

        [Fact]
        public async Task Start_DownloadsTheFileWithProgressAndEndsCompleted()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var body = new byte[200000];
            new Random(1).NextBytes(body);
            // The progress handler sets this event, so the second half is sent only after a tick
            // reports exactly 100000 of 200000 bytes. That tick is therefore taken while the
            // download is paused at 50.0 percent.
            var gotProgress = new ManualResetEventSlim();
            var server = Serve(listener, body, gotProgress);
            var (helper, states) = NewHelper();
            FileDownloadProgressUpdateEventArgs progress = null;
            // Progress events are turned on here so the handler below receives ticks.
            helper.MonitorDownloadProgress = true;
            helper.FileDownloadProgressUpdate += (s, e) =>
            {
                // The first tick may come before the whole first half has been read.
                if (e.CurSize == body.Length / 2)
                {
                    progress = e;
                    gotProgress.Set();
                }
            };
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "file.bin");

            await helper.Start($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/file.bin", path);
            // Awaiting the server after the download makes sure its connection is closed before
            // the listener is stopped.
            await server;
            listener.Stop();

            Assert.Equal(new[] { FileDownloadState.Starting, FileDownloadState.Downloading, FileDownloadState.Completed }, states.ToArray());
            Assert.Equal(body, File.ReadAllBytes(path));
            Assert.Equal(body.Length, progress.FileSize);
            Assert.Equal(body.Length / 2, progress.CurSize);
            Assert.Equal(50.0, progress.Progress);
            // A stop with no download running changes nothing.
            helper.Stop();
            Assert.Equal(FileDownloadState.Completed, helper.State);
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public async Task Start_FromTheCompletedEventDownloadsTheNextFile()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var body = new byte[200000];
            // The event starts out set, so each Serve sends both halves without pausing.
            var sent = new ManualResetEventSlim(true);
            var server = Task.WhenAll(Serve(listener, body, sent), Serve(listener, body, sent));
            var (helper, states) = NewHelper();
            var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/file.bin";
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "file.bin");
            // The task's result is the second Start, which the test awaits twice: once for the
            // task itself and once for that download. RunContinuationsAsynchronously keeps the
            // test's continuation from running inside the state-changed handler.
            var next = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
            helper.FileDownloadStateChanged += (s, e) =>
            {
                // Without the IsCompleted check, the second download's Completed would call
                // SetResult again, which throws.
                if (e.State == FileDownloadState.Completed && !next.Task.IsCompleted)
                {
                    next.SetResult(helper.Start(url, path + ".next"));
                }
            };

            await helper.Start(url, path);
            await await next.Task;
            await server;
            listener.Stop();

            var once = new[] { FileDownloadState.Starting, FileDownloadState.Downloading, FileDownloadState.Completed };
            // Two full sequences with no Error show that Start is accepted while the first
            // download is still raising Completed.
            Assert.Equal(once.Concat(once).ToArray(), states.ToArray());
            Assert.Equal(body, File.ReadAllBytes(path + ".next"));
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public async Task Start_WithoutContentLengthTakesTheSizeFromTheBufferedSecondRequest()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var body = new byte[200000];
            new Random(2).NextBytes(body);
            var sent = new ManualResetEventSlim(true);
            // Neither reply has a Content-Length, so each body ends only when its connection
            // closes. The helper sends two requests, and FileSize must still end at the full
            // 200000 bytes.
            var server = Task.WhenAll(Serve(listener, body, sent, false), Serve(listener, body, sent, false));
            var (helper, states) = NewHelper();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "file.bin");

            await helper.Start($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/file.bin", path);
            await server;
            listener.Stop();

            Assert.Equal(FileDownloadState.Completed, helper.State);
            Assert.Equal(body.Length, helper.FileSize);
            Assert.Equal(body, File.ReadAllBytes(path));
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public async Task Start_UnreachableUrlEndsInError()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding and then stopping yields a port with nothing listening, so the connection
            // attempt fails.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var (helper, states) = NewHelper();

            await helper.Start($"http://127.0.0.1:{port}/none", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));

            // The failure comes before any data, so Downloading never appears, and LastError holds
            // the error.
            Assert.Equal(new[] { FileDownloadState.Starting, FileDownloadState.Error }, states.ToArray());
            Assert.NotNull(helper.LastError);
        }

        [Fact]
        public async Task Stop_DuringTheDownloadEndsInStopped()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Stopped while the data still flows, so the loop goes on between Stop and its end.
            var body = new byte[40000000];
            var server = Serve(listener, body, new ManualResetEventSlim(true));
            var (helper, states) = NewHelper();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "file.bin");
            var task = helper.Start($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/file.bin", path);
            // Waits up to 20 s for the first bytes, so the Stop lands during the transfer and
            // Stopping falls between Downloading and Stopped.
            SpinWait.SpinUntil(() => helper.DownloadedSize > 0, TimeSpan.FromSeconds(20));

            helper.Stop();
            await task;
            // When the helper drops the connection, the server's writes can fail with IOException,
            // which Serve catches.
            await server;
            listener.Stop();

            Assert.Equal(FileDownloadState.Stopped, helper.State);
            Assert.Equal(new[] { FileDownloadState.Starting, FileDownloadState.Downloading, FileDownloadState.Stopping, FileDownloadState.Stopped }, states.ToArray());
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public async Task Stop_RightAfterStartEndsInStopped()
        {
            // Takes the connection and never answers.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var (helper, states) = NewHelper();

            var task = helper.Start($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/file.bin", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            // Stopping before any reply arrives gives Stopping and then Stopped, with no
            // Downloading.
            helper.Stop();
            await task;
            listener.Stop();

            Assert.Equal(new[] { FileDownloadState.Starting, FileDownloadState.Stopping, FileDownloadState.Stopped }, states.ToArray());
        }
    }
}
