using System;
using System.IO;
using TorlaVex.AppCommon;
using Xunit;

namespace GamesGraphicsMedia.Tests.AppCommon
{
    // The tests that write under the user's application data folder run alone, with that folder
    // moved into a temporary home and AppInfo.Current initialized the way a program does.
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class TempConfigHome : ICollectionFixture<TempConfigHomeFixture>
    {
        public const string Name = "AppCommon temp config home";
    }

    public sealed class TempConfigHomeFixture : IDisposable
    {
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public string Home { get; } = Path.Combine(Path.GetTempPath(), "appcommon-" + Guid.NewGuid().ToString("N"));

        public TempConfigHomeFixture()
        {
            // Mono takes ApplicationData from XDG_CONFIG_HOME, else HOME/.config with HOME read
            // once at start-up, so only the former can move it now.
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, ".config"));
            AppInfo.Current.Init(a => a.PackageName = "AppCommonTests");
        }

        public void Dispose()
        {
            AppInfo.Current.ClearPathInfo();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            Directory.Delete(Home, true);
        }
    }
}
