/*
 * Runs an external program in three ways: ignoring the result, returning its exit code, or
 * returning its output text. Each way takes either full ExecuteOptions or just an argument string.
 */
namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 运行外部程序
    /// </summary>
    public interface IExecuteHelper : IHelper
    {
        void Run(string fileName, ExecuteOptions options);

        void Run(string fileName, string arguments);

        int RunAndGetExitCode(string fileName, ExecuteOptions options);

        int RunAndGetExitCode(string fileName, string arguments);

        string RunAndGetOutput(string fileName, ExecuteOptions options);

        string RunAndGetOutput(string fileName, string arguments);
    }
}
