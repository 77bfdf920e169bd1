/*
 * Runs real child processes through the execute helper with Unix commands (echo, sh, pwd, head on
 * /dev/zero). It checks captured output, the fallback to standard error, the working directory and
 * exit codes. The second test produces 300000 bytes, which is more than a pipe buffer holds. The
 * helper must keep reading that output while the child runs, so the run is raced against a
 * 30-second delay to turn a hang into a failure. The third test checks that Run returns at once
 * and that the child can still write its output afterwards.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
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
            // GetTempPath ends with a slash, which pwd doesn't print, so it is trimmed before the
            // comparison.
            var dir = Path.GetFullPath(Path.GetTempPath()).TrimEnd('/');
            Assert.Equal(dir, execute.RunAndGetOutput("pwd", new ExecuteOptions { WorkingDirectory = dir }).Trim());

            Assert.Equal(3, execute.RunAndGetExitCode("sh", "-c \"exit 3\""));
        }

        [Fact]
        public async Task OutputLargerThanThePipeEndsTheRun()
        {
            var execute = new ExecuteHelper();
            var big = "head -c 300000 /dev/zero";
            var run = Task.Run(() => Tuple.Create(
                execute.RunAndGetOutput("sh", $"-c \"{big}; echo\"").Length,
                execute.RunAndGetOutput("sh", $"-c \"{big} 1>&2; echo done\"").Trim(),
                execute.RunAndGetExitCode("sh", $"-c \"{big}; exit 4\"")));

            Assert.Same(run, await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(30))));
            // The first output is untrimmed: 300000 zero bytes plus echo's newline make 300001
            // characters. The second run sends the bytes to standard error, so the non-empty
            // output, "done", is what comes back.
            Assert.Equal(Tuple.Create(300001, "done", 4), run.Result);
        }

        [Fact]
        public void RunWithoutWaitingLeavesTheChildItsOutput()
        {
            var status = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

            // After Run returns, the child waits 0.3 s and then echoes. Its exit status $? is
            // written to the file, and a 0 shows its standard output could still be written to.
            new ExecuteHelper().Run("sh", $"-c \"sleep 0.3; echo; echo $? > {status}\"");

            Assert.True(SpinWait.SpinUntil(() => File.Exists(status) && File.ReadAllText(status).Trim() == "0", TimeSpan.FromSeconds(10)));
            File.Delete(status);
        }
    }
}
