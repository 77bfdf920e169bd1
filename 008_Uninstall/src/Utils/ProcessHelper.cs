/*
 * Starts another program through AppCommon's ExecuteHelper and reports whether it could be run.
 */
using TorlaVex.AppCommon.Helpers;
using TorlaVex.AppCommon.Helpers.Impls;

namespace Uninstall.Utils
{
    public static class ProcessHelper
    {
        /// <summary>
        /// 运行程序，wait 为 true 时等待其退出；启动失败返回 false
        /// </summary>
        public static bool TryRun(string program, string args, bool wait)
        {
            try
            {
                new ExecuteHelper().Run(program, new ExecuteOptions { Arguments = args, WaitForExit = wait });
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
