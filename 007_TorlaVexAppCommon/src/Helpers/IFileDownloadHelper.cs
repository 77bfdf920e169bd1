/*
 * Contract for a file download helper: Start begins a download either from FileDownloadSettings or
 * from a URL, a target path and a buffer length of 81920 by default; Stop ends it. Its properties
 * and two events report size, progress, state and the last error.
 */
using System;
using System.Threading.Tasks;

namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 文件下载
    /// </summary>
    public interface IFileDownloadHelper : IHelper
    {
        long FileSize { get; }

        long DownloadedSize { get; }

        bool MonitorDownloadProgress { get; set; }

        FileDownloadSettings Settings { get; }

        FileDownloadState State { get; }

        Exception LastError { get; }

        event EventHandler<FileDownloadProgressUpdateEventArgs> FileDownloadProgressUpdate;

        event EventHandler<FileDownloadStateChangedEventArgs> FileDownloadStateChanged;

        Task Start(FileDownloadSettings settings);

        Task Start(string fileUrl, string filePath, int bufferLength = 81920);

        void Stop();
    }
}
