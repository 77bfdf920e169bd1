/*
 * Builds file paths under the app data folder and overwrites text files; CreateUserRoleFilePath
 * creates the folder first, so a write to the path it returns cannot fail for a missing directory.
 */
using TorlaVex.Config;
using System.IO;

namespace TorlaVex.Tool.Utils
{
    public static class PathUtils
    {
        /// <summary>
        /// 应用数据目录下 folderName 目录中的 fileName 文件路径，目录不存在时创建
        /// </summary>
        public static string CreateUserRoleFilePath(string fileName, string folderName)
        {
            string folder = Path.Combine(AccountConfig.AppDataPath, folderName);
            // CreateDirectory does nothing when the folder already exists, so repeated calls are
            // harmless.
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// 覆盖写入文本文件
        /// </summary>
        public static void TxtFileOverwrite(string path, string text)
        {
            File.WriteAllText(path, text);
        }
    }
}
