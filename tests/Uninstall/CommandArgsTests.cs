using Uninstall;
using Xunit;

namespace GamesGraphicsMedia.Tests.Uninstall
{
    public class CommandArgsTests
    {
        [Fact]
        public void AppLocationIsParsedAndTurnedBackIntoArguments()
        {
            Assert.True(CommandArgs.TryParseFrom(new[] { "--app-location", "/opt/demo" }));
            Assert.Equal("/opt/demo", CommandArgs.Value.AppLocation);

            var args = CommandArgs.GetArgs();
            Assert.True(CommandArgs.TryParseFrom(args));
            Assert.Equal("/opt/demo", CommandArgs.Value.AppLocation);

            // The uninstall-path flag is no option of CommandArgs: the parse fails and nothing is handed on.
            Assert.False(CommandArgs.TryParseFrom(new[] { "--set-uninstallpath" }));
            Assert.Empty(CommandArgs.GetArgs());
        }
    }
}
