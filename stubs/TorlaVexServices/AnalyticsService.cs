/*
 * Stand-in for the maker's analytics server (no such server can be had here), compiled into
 * TorlaVex.Framework: each report is recorded locally, one JSON line per event in
 * AnalysisReport/reports.log under the app data folder.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using TorlaVex.Config;

namespace TorlaVex.Services
{
    public static class AnalyticsService
    {
        private static readonly object WriteLock = new object();

        public static string LogPath => Path.Combine(AccountConfig.AppDataPath, "AnalysisReport", "reports.log");

        public static void Send(string eventName, IDictionary<string, object> properties)
        {
            string line = JsonConvert.SerializeObject(new { time = DateTime.Now, name = eventName, properties });
            lock (WriteLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogPath));
                File.AppendAllText(LogPath, line + Environment.NewLine);
            }
        }
    }
}
