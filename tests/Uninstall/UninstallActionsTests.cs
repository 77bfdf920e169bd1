/*
 * Runs the two uninstall actions against a fake product set up under a TempDesktop: an install
 * folder holding a copy of /bin/sleep, a shortcut file on the desktop, and an uninstall entry
 * whose quiet command touches a marker file. ProcessKiller.Kill must end the process started from
 * the install folder and leave an ordinary sleep running. Uninstaller.Uninstall must then run the
 * quiet command, delete the shortcut and remove the folder. Both actions take the UninstallContext
 * built from the registry entry.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using Uninstall.UninstallActions;
using Uninstall.Utils;
using Uninstall.ViewModels;
using Xunit;

namespace GamesGraphicsMedia.Tests.Uninstall
{
    public class UninstallActionsTests
    {
        [Fact]
        public void ActionsEndTheProductsProcessesRunItsQuietUninstallAndRemoveItsShortcutsAndFolder()
        {
            using (var temp = new TempDesktop())
            {
                string install = Path.Combine(temp.Root, "Demo");
                string marker = Path.Combine(temp.Root, "uninstalled");
                Directory.CreateDirectory(install);
                File.Copy("/bin/sleep", Path.Combine(install, "demo"));
                File.WriteAllText(Path.Combine(temp.Desktop, "Demo.lnk"), "");
                string code = "{" + Guid.NewGuid() + "}";
                using (var key = Registry.CurrentUser.CreateSubKey($@"{RegistryHelperTests.UninstallKey}\{code}"))
                {
                    key.SetValue("DisplayName", "Demo");
                    key.SetValue("InstallLocation", install);
                    // The plain uninstall command does not create the marker, so finding the
                    // marker shows that the quiet command ran.
                    key.SetValue("UninstallString", "false");
                    key.SetValue("QuietUninstallString", $"\"/bin/sh\" -c \"touch '{marker}'\"");
                }
                var other = Process.Start("sleep", "60");
                // With UseShellExecute off, the copied binary starts directly, so the process's
                // executable lies inside the install folder.
                var child = Process.Start(new ProcessStartInfo(Path.Combine(install, "demo"), "60") { UseShellExecute = false });
                try
                {
                    var context = new UninstallContext { ProductInfo = RegistryHelper.GetProductInfo(code, RegistryHive.CurrentUser) };

                    ProcessKiller.Kill(context);
                    Assert.True(child.WaitForExit(10000));
                    Assert.False(other.HasExited);

                    Uninstaller.Uninstall(context);
                    Assert.True(File.Exists(marker));
                    Assert.False(File.Exists(Path.Combine(temp.Desktop, "Demo.lnk")));
                    Assert.False(Directory.Exists(install));
                }
                finally
                {
                    // Both processes are ended whatever failed; child is killed only if Kill has
                    // not already ended it.
                    other.Kill();
                    if (!child.HasExited)
                        child.Kill();
                    Registry.CurrentUser.DeleteSubKeyTree($@"{RegistryHelperTests.UninstallKey}\{code}");
                }
            }
        }
    }
}
