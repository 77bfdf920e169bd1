/*
 * Event data for a download state change: the new state and, in the Error state, the exception
 * behind it.
 */
using System;

namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 文件下载状态更改事件参数
    /// </summary>
    public class FileDownloadStateChangedEventArgs : EventArgs
    {
        public FileDownloadStateChangedEventArgs(FileDownloadState state, Exception exception)
        {
            State = state;
            Exception = exception;
        }

        public FileDownloadState State { get; }

        /// <summary>
        /// Error 状态时的异常, 其它状态为 null
        /// </summary>
        public Exception Exception { get; }
    }
}
