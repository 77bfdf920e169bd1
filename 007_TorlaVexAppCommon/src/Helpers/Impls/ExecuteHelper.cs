using System.Diagnostics;

namespace TorlaVex.AppCommon.Helpers.Impls
{
    public class ExecuteHelper : IExecuteHelper
    {
        // 运行
        public void RunCore(Process process, string fileName, ExecuteOptions options)
        {
            Verify.IsNullOrWhiteSpace(fileName, nameof(fileName));
            if (options == null)
            {
                options = new ExecuteOptions();
            }

            // 获取运行信息
            process.StartInfo.FileName = fileName;
            if (!string.IsNullOrWhiteSpace(options.WorkingDirectory))
            {
                process.StartInfo.WorkingDirectory = options.WorkingDirectory;
            }
            if (!string.IsNullOrWhiteSpace(options.Arguments))
            {
                process.StartInfo.Arguments = options.Arguments;
            }
            if (options.RunAdmin)
            {
                process.StartInfo.Verb = "runas";
            }
            // 只有读取输出的调用会重定向输出
            if (options.Encoding != null && process.StartInfo.RedirectStandardOutput)
            {
                process.StartInfo.StandardErrorEncoding = options.Encoding;
                process.StartInfo.StandardOutputEncoding = options.Encoding;
            }

            process.StartInfo.CreateNoWindow = true;
            // runas 只在经 shell 启动时生效, 而经 shell 启动不能重定向输出
            process.StartInfo.UseShellExecute = options.RunAdmin && !process.StartInfo.RedirectStandardOutput;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            process.Start();
            if (options.WaitForExit)
            {
                process.WaitForExit();
            }
        }

        public void Run(string fileName, ExecuteOptions options)
        {
            Verify.IsNullOrWhiteSpace(fileName, nameof(fileName));
            if (options == null)
            {
                options = new ExecuteOptions();
            }

            if (options.Process != null)
            {
                RunCore(options.Process, fileName, options);
                return;
            }

            using (var process = new Process())
            {
                RunCore(process, fileName, options);
                return;
            }
        }

        public void Run(string fileName, string arguments)
        {
            Verify.IsNullOrWhiteSpace(fileName, nameof(fileName));
            var options = new ExecuteOptions
            {
                Arguments = arguments
            };

            if (options.Process != null)
            {
                RunCore(options.Process, fileName, options);
                return;
            }

            using (var process = new Process())
            {
                RunCore(process, fileName, options);
                return;
            }
        }

        // 运行并获取退出码.
        public int RunAndGetExitCode(string fileName, ExecuteOptions options)
        {
            Verify.IsNullOrWhiteSpace(fileName, nameof(fileName));
            if (options == null)
            {
                options = new ExecuteOptions();
            }
            options.WaitForExit = true;

            if (options.Process != null)
            {
                RunCore(options.Process, fileName, options);
                return options.Process.ExitCode;
            }

            using (var process = new Process())
            {
                RunCore(process, fileName, options);
                return process.ExitCode;
            }
        }

        public int RunAndGetExitCode(string fileName, string arguments)
        {
            Verify.IsNullOrWhiteSpace(fileName, nameof(fileName));
            var options = new ExecuteOptions
            {
                WaitForExit = true,
                Arguments = arguments
            };

            if (options.Process != null)
            {
                RunCore(options.Process, fileName, options);
                return options.Process.ExitCode;
            }

            using (var process = new Process())
            {
                RunCore(process, fileName, options);
                return process.ExitCode;
            }
        }

        // 运行并获取输出.
        private string GetProcessOutput(Process p)
        {
            // 两个输出同时读完再等待退出, 以免子进程写满管道后互相等待
            var error = p.StandardError.ReadToEndAsync();
            string result = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            if (string.IsNullOrWhiteSpace(result))
            {
                result = error.Result;
            }
            return result;
        }

        public string RunAndGetOutput(string fileName, ExecuteOptions options)
        {
            Verify.IsNullOrWhiteSpace(fileName, nameof(fileName));
            if (options == null)
            {
                options = new ExecuteOptions();
            }
            // 由 GetProcessOutput 读完输出后等待退出
            options.WaitForExit = false;


            if (options.Process != null)
            {
                options.Process.StartInfo.RedirectStandardError = true;
                options.Process.StartInfo.RedirectStandardOutput = true;
                RunCore(options.Process, fileName, options);
                return GetProcessOutput(options.Process);
            }

            using (var process = new Process())
            {
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.RedirectStandardOutput = true;
                RunCore(process, fileName, options);
                return GetProcessOutput(process);
            }
        }

        public string RunAndGetOutput(string fileName, string arguments)
        {
            return RunAndGetOutput(fileName, new ExecuteOptions
            {
                Arguments = arguments,
                WaitForExit = true
            });
        }
    }
}
