/*
 * An exception that carries only a message, for failed file downloads.
 */
using System;

namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 文件下载异常
    /// </summary>
    public class FileDownloadException : Exception
    {
        public FileDownloadException(string message)
            : base(message)
        {
        }
    }
}
