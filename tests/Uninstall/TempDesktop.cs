using System;
using System.IO;

namespace GamesGraphicsMedia.Tests.Uninstall
{
    /// <summary>
    /// A temporary folder whose Desktop subfolder is the user's desktop while it lives (Mono reads
    /// the desktop from XDG_DESKTOP_DIR at every call).
    /// </summary>
    internal sealed class TempDesktop : IDisposable
    {
        private readonly string _oldDesktop = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");

        public string Root { get; } = Path.Combine(Path.GetTempPath(), "uninstall-" + Guid.NewGuid().ToString("N"));

        public string Desktop => Path.Combine(Root, "Desktop");

        public TempDesktop()
        {
            Directory.CreateDirectory(Desktop);
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Desktop);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", _oldDesktop);
            Directory.Delete(Root, true);
        }
    }
}
