/*
 * Builds a fresh dictionary for each event, so callers may add to it freely; "channel" holds the
 * enum name of AccountConfig.PackageChanne, for example "Official".
 */
using System.Collections.Generic;
using TorlaVex.Config;

namespace TorlaVex.AnalysisReport.Global
{
    /// <summary>
    /// 每条上报都带的公共属性
    /// </summary>
    public static class GlobalProperties
    {
        public static Dictionary<string, object> Create()
        {
            return new Dictionary<string, object> { ["channel"] = AccountConfig.PackageChanne.ToString() };
        }
    }
}
