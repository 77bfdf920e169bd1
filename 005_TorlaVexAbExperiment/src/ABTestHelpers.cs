/*
 * Assigns users to A/B experiment groups from a remote JSON configuration, and keeps each
 * assignment in the current user's registry so it stays fixed across runs. Initialize marks the
 * helper ready and downloads the configuration into shared static fields. Both role methods throw
 * unless Initialize was called first. A role method reuses any group already stored for the test
 * name. Otherwise it draws a weighted random group from the open experiment of that name, writes
 * the result to the registry and parses it into the requested enum. The two role methods differ
 * only in whether they draw for new or for existing users.
 */
using Microsoft.Win32;
using TorlaVex.AbExperiment.ExperimentEnum;
using TorlaVex.AbExperiment.Model;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorlaVex.AbExperiment
{
    public static class ABTestHelpers
    {
        /// <summary>
        /// 临时文件AB分组控制文件
        /// </summary>
        private static string RegPath = $@"HKEY_CURRENT_USER\Software\TorlaVex\AudioClips\ABTest";

        /// <summary>
        /// 门户AB分组控制文件
        /// </summary>
        private static string urlPath = $@"https://config.example/pc-config/audioclip/NewTorlaVexABTest.json";
        /// <summary>
        /// Set by Initialize before the download finishes, so it only shows that Initialize was
        /// called, not that configuration is present.
        /// </summary>
        private static bool IsInitialize = false;
        /// <summary>
        /// Stays null when the download fails or has not completed; reads go through
        /// null-conditional checks and fall back to default enum values.
        /// </summary>
        private static ABGroup ABGroupInstance;
        /// <summary>
        /// Entry for the experiment named after FormatABTestGroup, looked up once the configuration
        /// is parsed.
        /// </summary>
        public static ABGroupDetail aBGroup;

        /// <summary>
        /// 在运行前调用
        /// </summary>
        /// <returns></returns>
        public static async Task Initialize()
        {
            // Because the flag is set first, a caller that does not await can already use the role
            // methods, which then see no configuration.
            IsInitialize = true;
            await GetABGroupDataAsync();
        }

        /// <summary>
        /// 在请求时候会卡顿
        /// </summary>
        /// <returns></returns>
        private static async Task GetABGroupDataAsync()
        {
            using (var client = new HttpClient())
            {
                try
                {
                    var response = await client.GetAsync(urlPath);
                    // A non-success status throws HttpRequestException, which lands in the catch
                    // below and clears the configuration.
                    response.EnsureSuccessStatusCode(); // 确保状态码成功
                    var responseBody = await response.Content.ReadAsStringAsync();
                    Console.WriteLine("获取数据：" + responseBody);
                    ABGroupInstance = JsonConvert.DeserializeObject<ABGroup>(responseBody);
                    aBGroup = ABGroupInstance?.ABGroups.FirstOrDefault(x => x.ABTestName == nameof(FormatABTestGroup));

                }
                catch (HttpRequestException)
                {
                    // Only HTTP failures are caught here; a response body that fails JSON parsing
                    // throws out of Initialize.
                    ABGroupInstance = null;
                }
            }
        }

        #region 对外方法
        /// <summary>
        /// 根据新用户获取角色
        /// </summary>
        /// <typeparam name="Enums"></typeparam>
        /// <param name="testName"></param>
        /// <returns></returns>
        public static Enums NewUserGetRoleGroup<Enums>(string testName,bool isNewUser) where Enums : struct, Enum
        {
            if (!IsInitialize)
                throw new Exception($"请先调用Initialize初始化");
            // Registry.GetValue yields null when the key or value is absent, so null means this
            // user has no stored group for testName yet.
            var regValue = Registry.GetValue(RegPath, testName, null)?.ToString();
            if (regValue is null)
            {
                // 仅对新用户创建实验
                if (isNewUser && ABGroupInstance?.ABGroups?.Count() > 0)
                {
                    var abTest = ABGroupInstance?.ABGroups.FirstOrDefault(x => x.ABTestName == testName && x.IsOpen == 1);
                    if (abTest?.Weights?.Count() > 0)
                    {
                        // 计算随机预测值
                        int sum = abTest.Weights.Aggregate(0, (int all, GroupWeight next) => all += (int)(next.Weight * 100));
                        // Weights are scaled by 100 into integer shares, so weights 0.3 and 0.7
                        // give sum 100 and rand in 0..99.
                        int rand = new Random(Guid.NewGuid().GetHashCode()).Next(0, sum);
                        Console.WriteLine("随机数：" + rand);
                        int cumulativeWeight = 0;
                        foreach (var next in abTest.Weights)
                        {
                            double nextWeight = next.Weight * 100;
                            cumulativeWeight += (int)Math.Round(nextWeight, 0);
                            // Continuing that example, the first group's running total is 30, so
                            // rand 0..29 picks it, and rand 30..99 falls through to the second
                            // group at 100.
                            if (cumulativeWeight > rand)
                            {
                                regValue = next.ABGroupName;
                                break;
                            }
                        }

                    }
                }
            }

            // Reached when nothing was stored and no group was drawn: the user failed the new-user
            // condition, the experiment had no weights, or no running total exceeded rand.
            if (regValue is null)
            {
                // 配置缺失或实验未开启时不写入，之后仍可分组
                if (ABGroupInstance?.ABGroups?.Any(x => x.ABTestName == testName && x.IsOpen == 1) != true)
                    return default(Enums);
                // The experiment is open but this user was not drawn, so the default enum name is
                // stored, pinning the user to the default group from now on.
                regValue = default(Enums).ToString();
            }
            // 写入AB分组
            Registry.SetValue(RegPath, testName, regValue);

            // Parsing ignores case, and a stored name matching no member of Enums yields the
            // default value instead of throwing.
            return Enum.TryParse<Enums>(regValue, true, out var role) ? role : default(Enums);
        }
        /// <summary>
        /// 根据老用户获取角色
        /// </summary>
        /// <typeparam name="Enums"></typeparam>
        /// <param name="testName"></param>
        /// <returns></returns>
        public static Enums OldUserGetRoleGroup<Enums>(string testName, bool isNewUser) where Enums : struct, Enum
        {
            // Same flow as NewUserGetRoleGroup, except only users with isNewUser false are drawn
            // into a group.
            if (!IsInitialize)
                throw new Exception($"请先调用Initialize初始化");
            var regValue = Registry.GetValue(RegPath, testName, null)?.ToString();
            // Both methods share the registry key and value name, so a group stored by either one
            // is reused here.
            if (regValue is null)
            {
                // 仅对老用户创建实验
                if (!isNewUser && ABGroupInstance?.ABGroups?.Count() > 0)
                {
                    var abTest = ABGroupInstance?.ABGroups.FirstOrDefault(x => x.ABTestName == testName && x.IsOpen == 1);
                    if (abTest?.Weights?.Count() > 0)
                    {
                        // 计算随机预测值
                        int sum = abTest.Weights.Aggregate(0, (int all, GroupWeight next) => all += (int)(next.Weight * 100));
                        int rand = new Random(Guid.NewGuid().GetHashCode()).Next(0, sum);
                        Console.WriteLine("随机数：" + rand);
                        int cumulativeWeight = 0;
                        foreach (var next in abTest.Weights)
                        {
                            double nextWeight = next.Weight * 100;
                            cumulativeWeight += (int)Math.Round(nextWeight, 0);
                            if (cumulativeWeight > rand)
                            {
                                regValue = next.ABGroupName;
                                break;
                            }
                        }

                    }
                }
            }

            // Users flagged as new reach here without a draw and, if the experiment is open, are
            // stored under the default group.
            if (regValue is null)
            {
                // 配置缺失或实验未开启时不写入，之后仍可分组
                if (ABGroupInstance?.ABGroups?.Any(x => x.ABTestName == testName && x.IsOpen == 1) != true)
                    return default(Enums);
                regValue = default(Enums).ToString();
            }
            // 写入AB分组
            Registry.SetValue(RegPath, testName, regValue);

            return Enum.TryParse<Enums>(regValue, true, out var role) ? role : default(Enums);
        }
        #endregion
    }
}
