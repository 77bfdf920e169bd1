/*
 * Assigns the user to an A/B test group from a remote JSON configuration and keeps that group on
 * disk so later runs reuse it. The constructor prepares the local cache path, ABRoleConfig
 * downloads the configuration there, and downLoadOver passes it to analyticalData. analyticalData
 * finds the test's section, checks the package channel and hands off to roleAssignments.
 * roleAssignments reuses a stored role file or draws a weighted random role with
 * configRoleTraffic, then stores the result in ABTestAccountHelper and in the role file.
 * GetUserRole and HeaderDic read the stored role first and parse the bundled configuration only
 * when none is stored.
 */
using TorlaVex.Config;
using TorlaVex.Tool.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace ABTestManager
{
    public class ABTestRelated
    {
        /// <summary>
        /// Remote source of the A/B configuration; ABRoleConfig downloads it into the cache file
        /// set up by the constructor.
        /// </summary>
        public static string Url
        {
            get
            {
                return "https://config.example/pc-config/CAJReader/CAJReader_ABTest.json";
            }
        }

        /// <summary>
        /// Shared by every instance and reset by each constructor call to the cache JSON path;
        /// downLoadOver reads this field directly.
        /// </summary>
        public static string locationPath = "";
        public static string userRoleFileName = "ABTestUserRole.txt";
        public static string userRoleFolderName = "ABTestRoleFile";
        /// <summary>
        /// Role file name for the web API test; with ".txt" removed it is also the JSON section key
        /// that analyticalData looks up.
        /// </summary>
        public static string abUseCajWebApi = "abUseCajWebApi.txt";

        /// <summary>
        /// Tests reported by HeaderDic; each name plus ".txt" gives the name of its role file.
        /// </summary>
        public string[] TestNameArray
        {
            get
            {
                return new[] { "abUseCajWebApi" };
            }
        }

        private readonly Random random = new Random();


        /// <summary>
        /// Creates the ABTest folder under the app data path if needed, then points the static
        /// locationPath at the JSON file inside it, so every new instance (GetUserRole and
        /// HeaderDic create them) rewrites that field.
        /// </summary>
        public ABTestRelated()
        {
            locationPath = System.IO.Path.Combine(AccountConfig.AppDataPath, "ABTest");
            if (!System.IO.Directory.Exists(locationPath))
            {
                System.IO.Directory.CreateDirectory(locationPath);
            }
            locationPath = System.IO.Path.Combine(locationPath, "CAJReader_ABTest.json");
        }

        /// <summary>
        /// 获取位置权限角色配置
        /// </summary>
        /// <returns></returns>
        public static string GetLocationABRole(string fileName)
        {
            return GetUserRole(fileName);
        }


        /// <summary>
        /// Downloads the configuration and, if the download succeeds, assigns the web API test role
        /// through downLoadOver.
        /// </summary>
        public void ABRoleConfig()
        {
            DownloadFile(Url, locationPath);
        }

        public void DownloadFile(string url, string locationPath)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                using HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using System.IO.Stream responseStream = httpWebResponse.GetResponseStream();
                using System.IO.Stream fileStream = new System.IO.FileStream(locationPath, System.IO.FileMode.Create);
                // Streams the response into the file in 2048-byte chunks; FileMode.Create
                // truncates any older copy first.
                byte[] buffer = new byte[2048];
                for (int bytesRead = responseStream.Read(buffer, 0, buffer.Length); bytesRead > 0; bytesRead = responseStream.Read(buffer, 0, buffer.Length))
                {
                    fileStream.Write(buffer, 0, bytesRead);
                }
                fileStream.Close();
                responseStream.Close();
                // Parsing runs only after a complete download; any network or file error is
                // printed and swallowed, so no role is assigned in that call.
                downLoadOver();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Reads the cached JSON through the static field rather than DownloadFile's argument and
        /// evaluates only the web API test.
        /// </summary>
        public void downLoadOver()
        {
            string textContent;
            if (System.IO.File.Exists(locationPath))
            {
                textContent = System.IO.File.ReadAllText(locationPath);
            }
            else
            {
                string locationPathABTest = AccountConfig.AppDataPath + "ABTest\\CAJReader_ABTest.json";
                textContent = System.IO.File.ReadAllText(locationPathABTest, Encoding.UTF8);
            }
            analyticalData(textContent, abUseCajWebApi);
        }

        /// <summary>
        /// 解析data
        /// </summary>
        public string analyticalData(string textContent, string fileName)
        {
            // Any failure below, including a missing test section (KeyNotFoundException) or
            // malformed JSON, lands in the catch and yields the default role.
            string roleString = ABTestAccountHelper.defaultRole;
            try
            {
                Dictionary<object, object> dict = JsonConvert.DeserializeObject<Dictionary<object, object>>(textContent);
                if (dict == null || dict.Count == 0)
                {
                    roleString = ABTestAccountHelper.defaultRole;
                }
                // Each test lives under its own top-level key; for example "abUseCajWebApi.txt"
                // looks up "abUseCajWebApi".
                ABTestModel model = JsonConvert.DeserializeObject<ABTestModel>(dict[fileName.Replace(".txt","")].ToString());
                //处理是否包含此渠道
                if (model.platforms == null)
                {
                    roleString = ABTestAccountHelper.defaultRole;
                }        

                // A channel outside the list returns the default at once, without touching
                // ABTestAccountHelper or the role file.
                if (!model.platforms.Contains(AccountConfig.PackageChanne.ToString()))
                {
                    roleString = ABTestAccountHelper.defaultRole;
                    return roleString;
                }
                //处理用户角色权限
                if (dict.ContainsKey("abUserRole")&& fileName.Equals(userRoleFileName))
                {
                    dict.TryGetValue("abUserRole", out object userRoleConfig);
                    string userRoleJson = JsonConvert.SerializeObject(userRoleConfig);
                    ABTestModel userRoleModel = JsonConvert.DeserializeObject<ABTestModel>(userRoleJson);
                    roleString = roleAssignments(userRoleModel, fileName);
                }
                else if (dict.ContainsKey("abUseCajWebApi")&& fileName.Equals(abUseCajWebApi))
                {
                    dict.TryGetValue("abUseCajWebApi", out object webApiConfig);
                    string webApiJson = JsonConvert.SerializeObject(webApiConfig);
                    ABTestModel webApiModel = JsonConvert.DeserializeObject<ABTestModel>(webApiJson);
                    roleString = roleAssignments(webApiModel, fileName);
                }
            }
            catch(Exception ex)
            {
                roleString = ABTestAccountHelper.defaultRole;
                Console.WriteLine(ex.Message);
            }

            return roleString;
        }
        /// <summary>
        /// 角色类型的流量分配
        /// </summary>
        public string roleAssignments(ABTestModel model, string fileName)
        {
            string roleString = ABTestAccountHelper.defaultRole;
            //第一步- 判断是否有打开AB测试开关
            if (model.isOpen == "1")
            {
                //判断之前是否有生成userRole文件 ，有的话取原来的userRole
                string roleFilePath = PathUtils.CreateUserRoleFilePath(fileName, userRoleFolderName);
                if (System.IO.File.Exists(roleFilePath))
                {
                    roleString = System.IO.File.ReadAllText(roleFilePath);
                }
                else
                {
                    string roleCode = configRoleTraffic(model);

                    if (string.IsNullOrEmpty(roleCode))
                    {
                        roleString = ABTestAccountHelper.defaultRole;
                    }
                    else
                    {
                        roleString = roleCode;
                    }
                }
            }
            else
            {
                roleString = ABTestAccountHelper.defaultRole;
            }


            // Publishes the result to the process-wide property of the matching test.
            if (fileName.Equals(userRoleFileName))
            {
                ABTestAccountHelper.UserRole = roleString;
            }
            else if(fileName.Equals(abUseCajWebApi))
            {
                ABTestAccountHelper.ABUseCajWebApi = roleString;
            }

            // The file is rewritten even when the role was read from it or when the test is
            // closed, so closing a test stores the default role.
            string path = PathUtils.CreateUserRoleFilePath(fileName, userRoleFolderName);
            //启动角色写入txt
            PathUtils.TxtFileOverwrite(path, roleString);
            return roleString;
        }

        /// <summary>
        /// 每个人角色类型 的流量分配
        /// </summary>
        public string configRoleTraffic(ABTestModel model)
        {
            string upLoadRole = ABTestAccountHelper.defaultRole;
            try
            {
                if (model.ab_config != null && model.ab_config.Count > 0)
                {
                    int totalPercent = 0;
                    foreach (Dictionary<string, string> roleWeight in model.ab_config)
                    {
                        float value = HttpCline.StrToFloat(roleWeight.First().Value);
                        float percent = value * 100;
                        totalPercent = totalPercent+ (int)Math.Round(percent, 0);
                    }

                    // The upper bound is exclusive. A total of zero makes the draw 0, no
                    // cumulative sum exceeds it, and the default is returned; a negative total
                    // throws, and the catch also falls back to the default.
                    int randomCode = random.Next(0,totalPercent);
                    int cumulativePercent = 0;
                    foreach (Dictionary<string, string> roleWeight in model.ab_config)
                    {
                        float value = HttpCline.StrToFloat(roleWeight.First().Value);
                        float percent = value * 100;
                        cumulativePercent = cumulativePercent + (int)Math.Round(percent, 0);
                        // The comparison is strictly greater, so a role whose weight rounds to 0
                        // can never be chosen.
                        if (cumulativePercent > randomCode)
                        {
                            upLoadRole = roleWeight.First().Key;
                            return upLoadRole;
                        }
                    }
                }
            }
            catch(Exception)
            {

            }

            return upLoadRole;
        }

        /// <summary>
        /// 获取用户角色
        /// </summary>
        /// <returns></returns>
        public string NoRoleAssigned(string filePath, string fileName)
        {
            string readerUserRole = "";
            if (System.IO.File.Exists(filePath))
            {
                readerUserRole = System.IO.File.ReadAllText(filePath);
            }

            if (string.IsNullOrEmpty(readerUserRole))
            {
                string locationPathABTest = AppDomain.CurrentDomain.BaseDirectory + "ABTest\\CAJReader_ABTest.json";
                string textContent = System.IO.File.ReadAllText(locationPathABTest, Encoding.UTF8);
                readerUserRole = analyticalData(textContent, fileName);
            }
            return readerUserRole;
        }

        /// <summary>
        /// 获取用户是否是新用户，并获取分配的角色
        /// </summary>
        /// <returns></returns>
        public static string GetUserRole(string fileName)
        {
            ABTestRelated test = new ABTestRelated();
            string abtestUserRole = PathUtils.CreateUserRoleFilePath(fileName, userRoleFolderName);
            return test.NoRoleAssigned(abtestUserRole, fileName);
        }

        /// <summary>
        /// Builds a map from test name to assigned role; an exception for one test is swallowed and
        /// that test is left out.
        /// </summary>
        public static Dictionary<string, object> HeaderDic()
        {
            ABTestRelated test = new ABTestRelated();
            Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
            foreach (string testName in test.TestNameArray)
            {
                try
                {
                    //获取userRole
                    string roleName = testName + ".txt";
                    // An empty role ends the loop, so any later tests are skipped as well.
                    if (string.IsNullOrEmpty(GetLocationABRole(roleName)))
                    {
                        break;
                    }

                    //传入abTest参数
                    if (testName.Equals("abTest"))
                    {
                        roleName = userRoleFileName;
                    }

                    //传入abTest参数之外的参数
                    keyValuePairs.Add(testName, GetLocationABRole(roleName));
                }
                catch
                {
                }
            }
            return keyValuePairs;
        }

    }
}
