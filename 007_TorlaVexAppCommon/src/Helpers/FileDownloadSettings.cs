/*
 * Describes one download: source URL, target path, read buffer size and extra request headers.
 */
using System.Collections.Generic;

namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 文件下载设置
    /// </summary>
    public class FileDownloadSettings
    {
        /// <summary>
        /// Headers is not set here. It starts empty, and since it has no setter, callers add
        /// entries to that same dictionary.
        /// </summary>
        public FileDownloadSettings(string fileUrl, string filePath, int bufferLength)
        {
            FileUrl = fileUrl;
            FilePath = filePath;
            BufferLength = bufferLength;
        }

        public string FileUrl { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// 读取缓冲区大小(字节)
        /// </summary>
        public int BufferLength { get; set; }

        /// <summary>
        /// 附加的请求头
        /// </summary>
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }
}
