/*
 * Checks that RegistryHelper.CountUninstallTimes keeps a per-channel counter as a string, adds one
 * on each call, and leaves a value that is not a number unchanged. The test writes through its own
 * subkey and reads back through AccountConfig.UninstallRegPath, so it expects both to name the
 * same key.
 */
using Microsoft.Win32;
using TorlaVex.Config;
using Uninstall.Utils;
using Xunit;

namespace GamesGraphicsMedia.Tests.Uninstall
{
    public class UninstallCounterTests
    {
        [Fact]
        public void EachUninstallCountsOnceUnderTheChannelsValue()
        {
            string name = $"{AccountConfig.PackageChanne}_UninstallTimes";
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\TorlaVex\AudioClips"))
            {
                // Passing false means a missing value raises no error; with the value absent, the
                // first call writes "1".
                key.DeleteValue(name, false);

                RegistryHelper.CountUninstallTimes();
                Assert.Equal("1", Registry.GetValue(AccountConfig.UninstallRegPath, name, null));
                RegistryHelper.CountUninstallTimes();
                Assert.Equal("2", Registry.GetValue(AccountConfig.UninstallRegPath, name, null));

                // A value that is no number is left as it is.
                key.SetValue(name, "many");
                RegistryHelper.CountUninstallTimes();
                Assert.Equal("many", Registry.GetValue(AccountConfig.UninstallRegPath, name, null));
                key.DeleteValue(name, false);
            }
        }
    }
}
