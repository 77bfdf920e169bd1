/*
 * Keeps key-value pairs in one JSON file. Every call reads and parses the whole file, and Set
 * writes it back in full. A missing file reads as empty. One static lock serializes all instances
 * within the process, even those with different files.
 */
using System.IO;
using Newtonsoft.Json.Linq;

namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 保存在一个 JSON 文件中的键值存储, 每次读写都直接访问文件
    /// </summary>
    public class DataHelper
    {
        private static readonly object s_fileLock = new object();

        public DataHelper(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public bool Has(string key)
        {
            lock (s_fileLock)
            {
                return Load().ContainsKey(key);
            }
        }

        public T GetOrDefault<T>(string key, T defaultValue = default)
        {
            lock (s_fileLock)
            {
                return Load().TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
            }
        }

        public void Set<T>(string key, T value)
        {
            lock (s_fileLock)
            {
                var data = Load();
                // A null value is stored as JSON null, so Has still reports the key afterwards.
                data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                File.WriteAllText(FilePath, data.ToString());
            }
        }

        private JObject Load()
        {
            return File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        }
    }
}
