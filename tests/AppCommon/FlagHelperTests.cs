/*
 * Checks that the flag helper keeps each flag as a file named after it in a flags folder under
 * AppInfo.Current's user config directory. It runs in the temporary-home collection. SetFlag and
 * RemoveFlag return true on success, and HasFlag checks the file.
 */
using System.IO;
using TorlaVex.AppCommon;
using TorlaVex.AppCommon.Helpers;
using TorlaVex.AppCommon.Helpers.Impls;
using Xunit;

namespace GamesGraphicsMedia.Tests.AppCommon
{
    [Collection(TempConfigHome.Name)]
    public class FlagHelperTests
    {
        [Fact]
        public void SetHasRemove_KeepTheFlagInTheUserConfigFolder()
        {
            var flags = new HelperFactory().Get<IFlagHelper>();
            Assert.False(flags.HasFlag("guide-shown"));

            Assert.True(flags.SetFlag("guide-shown"));
            Assert.True(flags.HasFlag("guide-shown"));
            Assert.True(File.Exists(Path.Combine(AppInfo.Current.UserConfigDirectory, "flags", "guide-shown")));

            Assert.True(flags.RemoveFlag("guide-shown"));
            Assert.False(flags.HasFlag("guide-shown"));

            // A flag file counts only when it holds its own name.
            File.WriteAllText(Path.Combine(flags.FlagDirectory, "other"), "1");
            Assert.False(flags.HasFlag("other"));
        }
    }
}
