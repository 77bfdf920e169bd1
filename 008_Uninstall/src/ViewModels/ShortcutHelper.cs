/*
 * Deletes an application's .lnk shortcuts from the current user's and all users' desktop and Start
 * menu Programs folders. The result only tells whether an exception escaped.
 */
using System;
using System.IO;
using System.Linq;
using TorlaVex.AppCommon.Helpers.Impls;

namespace Uninstall.ViewModels
{
    public static class ShortcutHelper
    {
        public static bool TryDeleteDesktopShortcut(string shortcutName)
        {
            try
            {
                // The suffix check ignores case, so App becomes App.lnk while App.LNK is kept as
                // is.
                if (!shortcutName.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                {
                    shortcutName += ".lnk";
                }

                // Desktop and DesktopDirectory can resolve to the same folder, so one path may be
                // tried twice.
                var desktops = new[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory),
                };
                foreach (string desktop in desktops)
                {
                    string shortcutPath = Path.Combine(desktop, shortcutName);
                    new FileHelper().TryDeleteFile(shortcutPath);
                }
                // True does not mean a file was deleted, because TryDeleteFile's results are
                // ignored; a null name throws at EndsWith and gives false.
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool TryDeleteStartMenuShortcut(string folder, string shortcutName)
        {
            try
            {
                if (!shortcutName.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                {
                    shortcutName += ".lnk";
                }

                var shortcutParentDirs = new[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.StartMenu),
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu)
                };

                // A blank folder targets Programs itself; otherwise folder Foo with name Bar gives
                // Programs\Foo\Bar.lnk under both the user and the common Start menu.
                if (string.IsNullOrWhiteSpace(folder))
                {
                    shortcutParentDirs = shortcutParentDirs.Select(p => Path.Combine(p, "Programs")).ToArray();
                }
                else
                {
                    shortcutParentDirs = shortcutParentDirs.Select(p => Path.Combine(p, "Programs", folder)).ToArray();
                }

                foreach (string shortcutDir in shortcutParentDirs)
                {
                    string shortcutPath = Path.Combine(shortcutDir, shortcutName);
                    new FileHelper().TryDeleteFile(shortcutPath);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
