/*
 * An immutable snapshot of a download's progress: total and received bytes, speed in bytes per
 * second and a percentage.
 */
using System;

namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 文件下载进度更新事件参数
    /// </summary>
    public class FileDownloadProgressUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Values are stored exactly as given. Nothing checks that Progress agrees with CurSize and
        /// FileSize.
        /// </summary>
        public FileDownloadProgressUpdateEventArgs(long fileSize, long curSize, double speed, double progress)
        {
            FileSize = fileSize;
            CurSize = curSize;
            Speed = speed;
            Progress = progress;
        }

        /// <summary>
        /// 文件大小(字节)
        /// </summary>
        public long FileSize { get; }

        /// <summary>
        /// 已下载大小(字节)
        /// </summary>
        public long CurSize { get; }

        /// <summary>
        /// 速度(字节/秒)
        /// </summary>
        public double Speed { get; }

        /// <summary>
        /// 进度(0-100)
        /// </summary>
        public double Progress { get; }
    }
}
