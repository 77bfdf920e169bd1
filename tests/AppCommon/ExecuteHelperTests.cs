using System.IO;
using TorlaVex.AppCommon.Helpers;
using TorlaVex.AppCommon.Helpers.Impls;
using Xunit;

namespace GamesGraphicsMedia.Tests.AppCommon
{
    public class ExecuteHelperTests
    {
        [Fact]
        public void RunAndGetOutputAndExitCode_RunARealCommand()
        {
            var execute = new HelperFactory().Get<IExecuteHelper>();

            Assert.Equal("hello", execute.RunAndGetOutput("echo", "hello").Trim());
            // Standard error is returned when standard output is empty.
            Assert.Equal("oops", execute.RunAndGetOutput("sh", "-c \"echo oops 1>&2\"").Trim());
            var dir = Path.GetFullPath(Path.GetTempPath()).TrimEnd('/');
            Assert.Equal(dir, execute.RunAndGetOutput("pwd", new ExecuteOptions { WorkingDirectory = dir }).Trim());

            Assert.Equal(3, execute.RunAndGetExitCode("sh", "-c \"exit 3\""));
        }
    }
}
