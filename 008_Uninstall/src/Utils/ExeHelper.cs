/*
 * Lets the uninstaller remove the folder it was started from: the first start copies the program
 * (its executable, settings and the libraries it loads from its folder) into a new folder under
 * the temp path and starts that copy with the same arguments; the copy deletes its own folder
 * when it ends, through a command that waits until the program has exited.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using CurrentApp = TorlaVex.AppCommon.AppInfo;

namespace Uninstall.Utils
{
    public static class ExeHelper
    {
        private static string TempRoot => Path.Combine(Path.GetTempPath(), "TorlaVexUninstall");

        private static bool IsRunningInTempPath()
        {
            return CurrentApp.Current.ExeDirectory.StartsWith(TempRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 复制到临时目录并从那里重新启动；已在临时目录中运行或失败时返回 false
        /// </summary>
        public static bool TryRunCurrentExeInTempPath(string[] args)
        {
            try
            {
                if (IsRunningInTempPath())
                {
                    return false;
                }

                string tempDir = Path.Combine(TempRoot, Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(tempDir);
                foreach (var file in GetProgramFiles())
                {
                    File.Copy(file, Path.Combine(tempDir, Path.GetFileName(file)));
                }
                // 引号前的反斜杠需成对，如目录参数 "C:\App\\"
                string arguments = string.Join(" ", args.Select(a => $"\"{Regex.Replace(a, @"(\\+)$", "$1$1")}\""));
                return ProcessHelper.TryRun(Path.Combine(tempDir, CurrentApp.Current.ExeName), arguments, false);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 程序文件：EXE、其配置文件和它从所在目录加载的程序集
        /// </summary>
        private static IEnumerable<string> GetProgramFiles()
        {
            string dir = CurrentApp.Current.ExeDirectory;
            var files = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { CurrentApp.Current.ExePath };
            var pending = new Queue<Assembly>();
            pending.Enqueue(Assembly.GetEntryAssembly());
            while (pending.Count > 0)
            {
                foreach (var name in pending.Dequeue().GetReferencedAssemblies())
                {
                    string file = Path.Combine(dir, name.Name + ".dll");
                    if (File.Exists(file) && files.Add(file))
                    {
                        pending.Enqueue(Assembly.ReflectionOnlyLoadFrom(file));
                    }
                }
            }
            string config = CurrentApp.Current.ExePath + ".config";
            if (File.Exists(config))
            {
                files.Add(config);
            }
            return files;
        }

        /// <summary>
        /// 在临时目录中运行时删除该目录（程序退出后由命令行删除）
        /// </summary>
        public static bool TryDeleteCurrentExeDirectory()
        {
            try
            {
                if (!IsRunningInTempPath())
                {
                    return false;
                }
                return ProcessHelper.TryRun("cmd.exe", $"/c ping -n 3 localhost > nul & rd /s /q \"{CurrentApp.Current.ExeDirectory}\"", false);
            }
            catch
            {
                return false;
            }
        }
    }
}
