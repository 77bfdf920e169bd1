/*
 * Checks AppInfo's setup of the per-user folders and its per-version record of the update time. It
 * runs in the TempConfigHome collection, whose fixture supplies a temporary home folder. Tests
 * sharing that collection don't run in parallel, since they share the same home. Init applies the
 * given configure action and puts the config folder at .config/<PackageName>/Configs under the
 * home. It returns false when the action throws.
 */
using System;
using System.IO;
using System.Reflection;
using TorlaVex.AppCommon;
using TorlaVex.AppCommon.Helpers;
using Xunit;

namespace GamesGraphicsMedia.Tests.AppCommon
{
    [Collection(TempConfigHome.Name)]
    public class AppInfoTests
    {
        private readonly TempConfigHomeFixture _home;

        public AppInfoTests(TempConfigHomeFixture home)
        {
            _home = home;
        }

        [Fact]
        public void Init_CreatesTheUserFoldersAndCountsTheFirstRunOnce()
        {
            var first = new AppInfo();
            Assert.True(first.Init(a => a.PackageName = "FirstRunApp"));

            Assert.Equal(Path.Combine(_home.Home, ".config", "FirstRunApp", "Configs"), first.UserConfigDirectory);
            Assert.True(Directory.Exists(first.UserConfigDirectory));
            Assert.True(Directory.Exists(first.UserDataDirectory));
            Assert.True(first.IsFirstRun);
            Assert.True(first.IsNewUser);

            // A second AppInfo for the same package name finds the first run already recorded, so
            // its IsFirstRun is false. The first instance keeps its own true.
            var second = new AppInfo();
            second.Init(a => a.PackageName = "FirstRunApp");
            Assert.False(second.IsFirstRun);
            Assert.True(first.IsFirstRun);

            Assert.False(new AppInfo().Init(a => throw new InvalidOperationException()));
        }

        [Fact]
        public void AppUpdateDateTime_IsStoredOncePerVersion()
        {
            // The test runner's AppDomain has no entry assembly, so Current is given the version
            // and executable path that a program's entry assembly supplies.
            var exe = Path.Combine(_home.Home, "App.exe");
            File.WriteAllText(exe, "");
            var accessed = new DateTime(2024, 1, 2, 3, 4, 5);
            File.SetLastAccessTime(exe, accessed);
            typeof(AppInfo).GetField("_version", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AppInfo.Current, new Version(1, 2, 3, 4));
            typeof(AppInfo).GetField("_exePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AppInfo.Current, exe);

            // The first read takes the executable's last access time and stores it under APP_
            // followed by the version.
            Assert.Equal(accessed, AppInfo.Current.AppUpdateDateTime);
            // Moving the access time forward a day proves that later reads return the stored value
            // instead of reading the file again. The value is kept in data.json in the user config
            // folder.
            File.SetLastAccessTime(exe, accessed.AddDays(1));

            Assert.Equal(accessed, AppInfo.Current.AppUpdateDateTime);
            Assert.Equal(accessed, Utils.GetDataHelper().GetOrDefault<DateTime>("APP_1.2.3.4"));
            Assert.True(File.Exists(Path.Combine(AppInfo.Current.UserConfigDirectory, "data.json")));
        }
    }
}
