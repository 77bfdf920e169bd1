/*
 * Login states, reported by name through AnalysisReportHelper.Report_LoginState.
 */
namespace Torlavex.Models.App
{
    /// <summary>
    /// 登录状态
    /// </summary>
    public enum LoginState
    {
        LoggedOut,
        LoggedIn,
        AutoLoggedIn,
    }
}
