/*
 * Values the uninstaller keeps between its runs, stored in a small file in the product's user
 * data folder: the claim counter that the discount offer shows.
 */
using System.IO;
using TorlaVex.Config;
using TorlaVexUI;

namespace Uninstall.Configs
{
    public class TempConfig
    {
        public static TempConfig Instance => SingleInstanceBuilder<TempConfig>.Get();

        private static string ClaimedCountFile => Path.Combine(AccountConfig.AppDataPath, "Uninstall", "ClaimedCount.txt");

        /// <summary>
        /// 优惠已领取人数，读不到时为 0，写入即保存
        /// </summary>
        public int ClaimedCount
        {
            get
            {
                try
                {
                    return int.Parse(File.ReadAllText(ClaimedCountFile));
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(ClaimedCountFile));
                    File.WriteAllText(ClaimedCountFile, value.ToString());
                }
                catch
                {
                }
            }
        }
    }
}
