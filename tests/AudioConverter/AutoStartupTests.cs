/*
 * Checks the first-start autostart steps against the current user's registry. The test clears the
 * first-install marker and expects autostart to be switched on and the marker to be written. It
 * then expects the Run key to hold the quoted program path until autostart is switched off again.
 * The finally block restores both values whatever the outcome.
 */
using AudioConverter.Until;
using Microsoft.Win32;
using TorlaVex.Config;
using Xunit;

namespace GamesGraphicsMedia.Tests.AudioConverter
{
    public class AutoStartupTests
    {
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// The steps of the about window: autostart is turned on once after installing, then follows
        /// its checkbox.
        /// </summary>
        [Fact]
        public void Autostart_IsTurnedOnAtTheFirstStartAndOffAgainThroughTheRunKey()
        {
            // Deleting the marker with throwOnMissingValue false makes the test start as a fresh
            // install, whether or not an earlier run left the value behind.
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\TorlaVex\AudioClips"))
            {
                key.DeleteValue("FirstInstallCompleted", false);
            }
            try
            {
                Assert.True(StartupManager.IsFirstInstall());
                Assert.True(StartupInitializer.SetAutoStartup(true));
                Assert.True(StartupManager.MarkFirstInstallCompleted());
                Assert.False(StartupManager.IsFirstInstall());

                Assert.True(StartupIntegrationHelper.GetStartupStatusInfo().IsEnabled);
                using (var run = Registry.CurrentUser.OpenSubKey(RunKeyPath))
                {
                    // The Run value is the assembly path wrapped in double quotes, so a path with
                    // spaces stays one command.
                    Assert.Equal("\"" + typeof(StartupInitializer).Assembly.Location + "\"", run.GetValue(AccountConfig.AppName));
                }

                Assert.True(StartupInitializer.SetAutoStartup(false));
                Assert.False(StartupInitializer.GetAutoStartupStatus());
            }
            finally
            {
                // Cleanup runs even if an assertion fails, so the machine is not left starting the
                // program at logon.
                StartupInitializer.SetAutoStartup(false);
                Registry.CurrentUser.CreateSubKey(@"Software\TorlaVex\AudioClips").DeleteValue("FirstInstallCompleted", false);
            }
        }
    }
}
