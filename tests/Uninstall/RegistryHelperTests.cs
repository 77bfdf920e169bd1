/*
 * Tests RegistryHelper's reading and writing of uninstall entries under HKEY_CURRENT_USER. Each
 * test creates its own subkey with a fresh GUID in its name, so runs do not collide, and deletes
 * it in finally whatever the assertions do. GetProductInfo reads a product-code entry into named
 * fields, and TrySetValue writes a dictionary of values into an entry that already exists.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using Uninstall.Utils;
using Xunit;

namespace GamesGraphicsMedia.Tests.Uninstall
{
    public class RegistryHelperTests
    {
        /// <summary>
        /// The constant is internal, so UninstallActionsTests builds its entries under the same
        /// path.
        /// </summary>
        internal const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        [Fact]
        public void GetProductInfo_ReadsTheEntryOfTheProductCode()
        {
            // A braced GUID, the form of an installer product code, is used as the entry name.
            string code = "{" + Guid.NewGuid() + "}";
            using (var key = Registry.CurrentUser.CreateSubKey($@"{UninstallKey}\{code}"))
            {
                key.SetValue("DisplayName", "Demo");
                key.SetValue("InstallLocation", "/opt/demo");
                key.SetValue("UninstallString", "MsiExec.exe /X" + code);
            }
            try
            {
                var info = RegistryHelper.GetProductInfo(code, RegistryHive.CurrentUser);

                Assert.Equal("Demo", info.DisplayName);
                Assert.Equal("/opt/demo", info.InstallLocation);
                Assert.Equal("MsiExec.exe /X" + code, info.UninstallString);
                // A value that was never written reads as null.
                Assert.Null(info.QuietUninstallString);
                // An unknown code gives null rather than an exception.
                Assert.Null(RegistryHelper.GetProductInfo("{" + Guid.NewGuid() + "}", RegistryHive.CurrentUser));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree($@"{UninstallKey}\{code}");
            }
        }

        [Fact]
        public void TrySetValue_RewritesAnExistingEntryAndCreatesNone()
        {
            string name = $@"{UninstallKey}\Demo {Guid.NewGuid():N}";
            // This second name is never created and must stay absent.
            string missing = $@"{UninstallKey}\Demo {Guid.NewGuid():N}";
            using (var key = Registry.CurrentUser.CreateSubKey(name))
            {
                key.SetValue("UninstallString", "old");
                key.SetValue("DisplayName", "Demo");
            }
            var values = new Dictionary<string, object>
            {
                { "UninstallString", "\"/opt/demo/AudioConverter.exe\" Uninstall_vip" },
                { "ModifyPath", "\"/opt/demo/AudioConverter.exe\" Uninstall_vip" },
            };
            try
            {
                Assert.True(RegistryHelper.TrySetValue(name, values, RegistryHive.CurrentUser, RegistryView.Registry32));
                using (var key = Registry.CurrentUser.OpenSubKey(name))
                {
                    Assert.Equal("\"/opt/demo/AudioConverter.exe\" Uninstall_vip", key.GetValue("UninstallString"));
                    Assert.Equal("\"/opt/demo/AudioConverter.exe\" Uninstall_vip", key.GetValue("ModifyPath"));
                    // DisplayName is not in the dictionary and survives, so TrySetValue changes
                    // only the names it is given.
                    Assert.Equal("Demo", key.GetValue("DisplayName"));
                }

                // For a missing key, TrySetValue returns false and does not create the key.
                Assert.False(RegistryHelper.TrySetValue(missing, values, RegistryHive.CurrentUser, RegistryView.Registry32));
                Assert.Null(Registry.CurrentUser.OpenSubKey(missing));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(name);
            }
        }
    }
}
