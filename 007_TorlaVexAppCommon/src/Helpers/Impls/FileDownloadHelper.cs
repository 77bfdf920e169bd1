using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TorlaVex.AppCommon.Helpers.Impls
{
    public class FileDownloadHelper : IFileDownloadHelper
    {
        // 错误输出延时
        private readonly int _errorSleepTimeMs = 500;
        // 错误重做次数
        private readonly int _redoErrorCount = 10;
        // 进度监视间隔时间
        private readonly int _monitorIntervalMs = 1000;
        // 当前错误计数
        private int _curErrorCount = 0;
        // 文件大小
        private long _fileSize;
        // 已下载大小
        private long _downloadedSize;
        // 下载取消源
        private CancellationTokenSource _cts;
        // 下载任务
        private Task _downloadTask;

        public long FileSize => _fileSize;
        public long DownloadedSize => _downloadedSize;
        public bool MonitorDownloadProgress { get; set; } = false;
        public FileDownloadSettings Settings { get; private set; }
        public FileDownloadState State { get; private set; } = FileDownloadState.Unstart;
        public Exception LastError { get; private set; }
        public event EventHandler<FileDownloadProgressUpdateEventArgs> FileDownloadProgressUpdate;
        public event EventHandler<FileDownloadStateChangedEventArgs> FileDownloadStateChanged;

        // 触发文件下载进度更新事件
        private void OnFileDownloadProgressUpdate(
            long fileSize,
            long curSize,
            double speed,
            double progress
        )
        {
            try
            {
                FileDownloadProgressUpdate?.Invoke(
                    this,
                    new FileDownloadProgressUpdateEventArgs(fileSize, curSize, speed, progress)
                );
            }
            catch { }
        }

        // 触发文件下载状态更改事件
        private void OnFileDownloadStateChanged(FileDownloadState state, Exception ex = null)
        {
            State = state;
            try
            {
                if (ex != null)
                {
                    LastError = ex;
                }
                FileDownloadStateChanged?.Invoke(this, new FileDownloadStateChangedEventArgs(state, ex));
            }
            catch { }
        }

        ~FileDownloadHelper()
        {
            _cts?.Dispose();
        }

        // 开始下载任务
        public Task Start(FileDownloadSettings settings)
        {
            if (
                State == FileDownloadState.Starting
                || State == FileDownloadState.Downloading
                || State == FileDownloadState.Stopping
            )
            {
                throw new InvalidOperationException("State error");
            }

            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            OnFileDownloadStateChanged(FileDownloadState.Starting);

            // 初始化
            InitStart();

            // 下载
            _downloadTask = StartDownloadTask();
            return _downloadTask;
        }

        public Task Start(string fileUrl, string filePath, int bufferLength = 81920)
        {
            return Start(new FileDownloadSettings(fileUrl, filePath, bufferLength));
        }

        // 停止下载
        public void Stop()
        {
            // 没有进行中的下载时无可停止, 取消源也可能尚未创建或已释放
            if (State != FileDownloadState.Starting && State != FileDownloadState.Downloading)
            {
                return;
            }
            OnFileDownloadStateChanged(FileDownloadState.Stopping);
            _cts.Cancel();
        }

        // 开始初始化
        private void InitStart()
        {
            _cts?.Dispose();
            _cts = new CancellationTokenSource();
            _downloadTask = null;
            _curErrorCount = 0;
            _downloadedSize = 0;
        }

        // 下载任务
        private Task StartDownloadTask2()
        {
            return Task.Run(
                async () =>
                {
                    try
                    {
                        // 创建目录
                        var dir = Path.GetDirectoryName(Settings.FilePath);
                        Directory.CreateDirectory(dir);

                        // 创建缓冲区
                        byte[] buf = new byte[Settings.BufferLength];

                        using (var http = new HttpClient())
                        using (var req = new HttpRequestMessage(HttpMethod.Get, Settings.FileUrl))
                        {
                            // 设置请求头
                            if (Settings.Headers.Count > 0)
                            {
                                foreach (var item in Settings.Headers)
                                {
                                    http.DefaultRequestHeaders.Add(item.Key, item.Value);
                                }
                            }

                            using (
                                var res = await http.SendAsync(
                                    req,
                                    HttpCompletionOption.ResponseHeadersRead,
                                    _cts.Token
                                )
                            )
                            {
                                res.EnsureSuccessStatusCode();

                                // 获取文件大小
                                if (res.Content.Headers.ContentLength == null || res.Content.Headers.ContentLength <= 0)
                                {
                                    _fileSize = 0;
                                } 
                                else
                                {
                                    _fileSize = res.Content.Headers.ContentLength.Value;
                                }

                                OnFileDownloadStateChanged(FileDownloadState.Downloading);
                                if (_fileSize > 0)
                                {
                                    // 开启监视任务
                                    StartMonitorTask();
                                }

                                using (var stream = await res.Content.ReadAsStreamAsync())
                                using (
                                    var fs = new FileStream(
                                        Settings.FilePath,
                                        FileMode.Create,
                                        FileAccess.ReadWrite,
                                        FileShare.None
                                    )
                                )
                                {
                                    while (!_cts.IsCancellationRequested)
                                    {
                                        int readLen = await stream.ReadAsync(
                                            buf,
                                            0,
                                            buf.Length,
                                            _cts.Token
                                        );
                                        if (readLen <= 0)
                                        {
                                            // 检查是否下载完成
                                            if (_downloadedSize >= _fileSize)
                                            {
                                                break;
                                            }

                                            // 流读取完毕, 但文件并未下载完成
                                            // 应该是由于网络变化, 导致读取等待时间超出限制, 导致提前结束读取.

                                            // 判断是否取消
                                            if (_cts.IsCancellationRequested)
                                            {
                                                // 手动取消
                                                break;
                                            }

                                            // 检查错误计数
                                            if (_curErrorCount >= _redoErrorCount)
                                            {
                                                // 超过最大计数
                                                throw new FileDownloadException(
                                                    "download stream read error"
                                                );
                                            }

                                            // 错误计数+1 进行重试
                                            _curErrorCount++;
                                            await Task.Delay(_errorSleepTimeMs);
                                            continue;
                                        }

                                        // 写出读取到的数据
                                        await fs.WriteAsync(buf, 0, readLen, _cts.Token);

                                        // 记录已下载大小
                                        _downloadedSize = fs.Length;
                                        _curErrorCount = 0;
                                    }

                                    if (_cts.IsCancellationRequested)
                                    {
                                        OnFileDownloadStateChanged(FileDownloadState.Stopped);
                                    }
                                    else
                                    {
                                        // 写出流数据
                                        await fs.FlushAsync(_cts.Token);
                                        OnFileDownloadStateChanged(FileDownloadState.Completed);
                                    }
                                }
                            }
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        OnFileDownloadStateChanged(FileDownloadState.Stopped);
                    }
                    catch (Exception e)
                    {
                        OnFileDownloadStateChanged(FileDownloadState.Error, ex: e);
                    }

                    _cts.Dispose();
                    Console.WriteLine("DownloadTask Exit");
                },
                _cts.Token
            );
        }
        private async Task DownloadHandler(HttpResponseMessage res)
        {
            // 创建缓冲区
            byte[] buf = new byte[Settings.BufferLength];

            using (var stream = await res.Content.ReadAsStreamAsync())
            using (
                var fs = new FileStream(
                    Settings.FilePath,
                    FileMode.Create,
                    FileAccess.ReadWrite,
                    FileShare.None
                )
            )
            {
                while (!_cts.IsCancellationRequested)
                {
                    int readLen = await stream.ReadAsync(
                        buf,
                        0,
                        buf.Length,
                        _cts.Token
                    );
                    if (readLen <= 0)
                    {
                        // 检查是否下载完成
                        if (_downloadedSize >= _fileSize)
                        {
                            break;
                        }

                        // 流读取完毕, 但文件并未下载完成
                        // 应该是由于网络变化, 导致读取等待时间超出限制, 导致提前结束读取.

                        // 判断是否取消
                        if (_cts.IsCancellationRequested)
                        {
                            // 手动取消
                            break;
                        }

                        // 检查错误计数
                        if (_curErrorCount >= _redoErrorCount)
                        {
                            // 超过最大计数
                            throw new FileDownloadException(
                                "download stream read error"
                            );
                        }

                        // 错误计数+1 进行重试
                        _curErrorCount++;
                        await Task.Delay(_errorSleepTimeMs);
                        continue;
                    }

                    // 写出读取到的数据
                    await fs.WriteAsync(buf, 0, readLen, _cts.Token);

                    // 记录已下载大小
                    _downloadedSize = fs.Length;
                    _curErrorCount = 0;
                }

                if (_cts.IsCancellationRequested)
                {
                    OnFileDownloadStateChanged(FileDownloadState.Stopped);
                }
                else
                {
                    // 写出流数据
                    await fs.FlushAsync(_cts.Token);
                    OnFileDownloadStateChanged(FileDownloadState.Completed);
                }
            }
        }
        private Task StartDownloadTask()
        {
            // 本次下载的取消源: 状态事件中可能已开始下一次下载并换了 _cts
            var cts = _cts;
            // 不带取消令牌: 刚开始就停止时任务也要运行, 才会报告 Stopped
            return Task.Run(
                async () =>
                {
                    try
                    {
                        var compOp = HttpCompletionOption.ResponseHeadersRead;

                        // 创建目录
                        var dir = Path.GetDirectoryName(Settings.FilePath);
                        Directory.CreateDirectory(dir);

                        while (true)
                        {
                            using (var http = new HttpClient())
                            using (var req = new HttpRequestMessage(HttpMethod.Get, Settings.FileUrl))
                            {
                                // 设置请求头
                                if (Settings.Headers.Count > 0)
                                {
                                    foreach (var item in Settings.Headers)
                                    {
                                        http.DefaultRequestHeaders.Add(item.Key, item.Value);
                                    }
                                }

                                using (var res = await http.SendAsync(req, compOp, _cts.Token))
                                {
                                    res.EnsureSuccessStatusCode();

                                    OnFileDownloadStateChanged(FileDownloadState.Downloading);
                                    // 获取文件大小, 第二次请求时取自已缓冲的内容
                                    if (res.Content.Headers.ContentLength == null || res.Content.Headers.ContentLength <= 0)
                                    {
                                        _fileSize = 0;
                                    }
                                    else
                                    {
                                        _fileSize = res.Content.Headers.ContentLength.Value;
                                    }

                                    if (_fileSize > 0)
                                    {
                                        // 开启监视任务
                                        StartMonitorTask();
                                    }
                                    else if (compOp == HttpCompletionOption.ResponseHeadersRead)
                                    {
                                        // 表示未获取到 ContentLength 
                                        // 使用 HttpCompletionOption.ResponseContentRead 模式重新获取
                                        compOp = HttpCompletionOption.ResponseContentRead;
                                        continue;
                                    }

                                    await DownloadHandler(res);
                                }
                                break;
                            }
                        }

                    }
                    catch (OperationCanceledException)
                    {
                        OnFileDownloadStateChanged(FileDownloadState.Stopped);
                    }
                    catch (Exception e)
                    {
                        OnFileDownloadStateChanged(FileDownloadState.Error, ex: e);
                    }

                    cts.Dispose();
                    Console.WriteLine("DownloadTask Exit");
                }
            );
        }

        // 监视任务
        private Task StartMonitorTask()
        {
            if (!MonitorDownloadProgress)
            {
                return Task.CompletedTask;
            }

            return Task.Run(
                () =>
                {
                    var lastUpdateTime = DateTime.Now;
                    var curUpdateTime = lastUpdateTime;
                    long lastUpdateLen = _downloadedSize;
                    long curUpdateLen = _downloadedSize;
                    long contentLength = _fileSize;

                    while (!_cts.IsCancellationRequested)
                    {
                        Thread.Sleep(_monitorIntervalMs);

                        // 速度
                        curUpdateLen = _downloadedSize;
                        long instantUpdateLen = curUpdateLen - lastUpdateLen;
                        double speed =
                            instantUpdateLen / (DateTime.Now - curUpdateTime).TotalSeconds;
                        curUpdateTime = DateTime.Now;
                        lastUpdateLen = curUpdateLen;

                        // 进度
                        double progress = (double)curUpdateLen / contentLength * 100.0f;

                        if (State != FileDownloadState.Downloading)
                        {
                            break;
                        }

                        OnFileDownloadProgressUpdate(
                            contentLength,
                            curUpdateLen,
                            speed,
                            progress
                        );

                        // 如果下载任务完成则退出
                        if (_downloadTask == null || _downloadTask.IsCompleted)
                        {
                            break;
                        }
                    }

                    Console.WriteLine("MonitorTask Exit");
                },
                _cts.Token
            );
        }
    }
}
