/*
 * Each Report_ method names an analytics event and passes its properties as alternating name and
 * value arguments. Report merges these into the common properties from GlobalProperties and sends
 * the result through AnalyticsService. Any exception while building or sending is caught and only
 * its message is written to the console, so reporting never throws to callers.
 */
using System;
using Torlavex.Models.App;
using TorlaVex.AnalysisReport.Global;
using TorlaVex.Services;

namespace TorlaVex.AnalysisReport
{
    /// <summary>
    /// 数据上报：每个事件带上公共属性和事件自己的属性发给统计服务，上报失败不影响调用方
    /// </summary>
    public static class AnalysisReportHelper
    {
        #region 账号
        /// <summary>
        /// The enum value is sent as its name; for example, LoginState.LoggedIn becomes "LoggedIn".
        /// </summary>
        public static void Report_LoginState(LoginState state) => Report("LoginState", "state", state);

        public static void Report_ClickLogin() => Report("ClickLogin");

        public static void Report_LoginPagePopup() => Report("LoginPagePopup");

        public static void Report_LoginSuccess() => Report("LoginSuccess");

        public static void Report_ClickLoginOut() => Report("ClickLoginOut");

        public static void Report_RefreshCurrentAccount() => Report("RefreshCurrentAccount");

        public static void Report_UserInfoPopup() => Report("UserInfoPopup");
        #endregion

        #region 会员
        /// <param name="source">打开会员页的场景</param>
        public static void Report_OpenVipPage(string source) => Report("OpenVipPage", "source", source);

        /// <param name="source">关闭或卸载时弹出挽留的场景</param>
        public static void Report_OpenVipWhenClose(string source) => Report("OpenVipWhenClose", "source", source);

        public static void Report_ClickOpenVip() => Report("ClickOpenVip");
        #endregion

        #region 功能
        /// <param name="extension">文件扩展名</param>
        /// <param name="result">成功/失败/异常</param>
        /// <param name="reason">失败原因</param>
        /// <param name="error">异常信息</param>
        public static void Report_AddFile(string extension, string result, string reason, string error)
            => Report("AddFile", "extension", extension, "result", result, "reason", reason, "error", error);

        /// <param name="tool">工具名称</param>
        /// <param name="extension">源文件扩展名</param>
        /// <param name="outputExtension">输出扩展名</param>
        public static void Report_ConvertFile(string tool, string extension, string outputExtension, string result, string reason, string error)
            => Report("ConvertFile", "tool", tool, "extension", extension, "outputExtension", outputExtension, "result", result, "reason", reason, "error", error);

        /// <param name="name">单个转换/全部转换</param>
        public static void Report_ClickTransition(string name) => Report("ClickTransition", "name", name);
        #endregion

        /// <param name="pairs">属性名和属性值交替排列</param>
        private static void Report(string eventName, params object[] pairs)
        {
            try
            {
                var properties = GlobalProperties.Create();
                // Arguments are read two at a time. With an odd count the last name has no value
                // and is skipped; for example, five arguments give indices 0 and 2 only.
                for (int i = 0; i + 1 < pairs.Length; i += 2)
                {
                    // Values become strings and null stays null. A name that matches a common
                    // property such as "channel" overwrites it, and a non-string name throws an
                    // InvalidCastException that the catch absorbs.
                    properties[(string)pairs[i]] = pairs[i + 1]?.ToString();
                }
                AnalyticsService.Send(eventName, properties);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
