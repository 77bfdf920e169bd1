/*
 * Whether the program starts with Windows, or why that could not be read.
 */
namespace AudioConverter.Until
{
    /// <summary>
    /// 开机自启状态
    /// </summary>
    public class StartupStatusInfo
    {
        public bool IsEnabled { get; set; }

        public string ErrorMessage { get; set; }
    }
}
