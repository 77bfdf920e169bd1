/*
 * Reads the autostart state for the about window.
 */
namespace AudioConverter.Until
{
    /// <summary>
    /// 开机自启状态查询
    /// </summary>
    public static class StartupIntegrationHelper
    {
        public static StartupStatusInfo GetStartupStatusInfo()
        {
            return new StartupStatusInfo { IsEnabled = StartupInitializer.GetAutoStartupStatus() };
        }
    }
}
