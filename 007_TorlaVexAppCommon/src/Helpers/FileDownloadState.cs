/*
 * The states a file download can report, including stopping and error states.
 */
namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 文件下载状态
    /// </summary>
    public enum FileDownloadState
    {
        Unstart,
        Starting,
        Downloading,
        Stopping,
        Stopped,
        Completed,
        Error
    }
}
