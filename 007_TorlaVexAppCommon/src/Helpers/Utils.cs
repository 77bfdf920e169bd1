/*
 * Shared static helpers: one builds a DataHelper backed by data.json in AppInfo.Current's user
 * config folder, and the other uses reflection to find a concrete class implementing T in
 * HelperFactory's namespace within this assembly and instantiates it.
 */
using System;
using System.IO;
using System.Linq;
using TorlaVex.AppCommon.Helpers.Impls;

namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// 取用户配置目录下的键值存储
        /// </summary>
        public static DataHelper GetDataHelper()
        {
            return new DataHelper(Path.Combine(AppInfo.Current.UserConfigDirectory, "data.json"));
        }

        /// <summary>
        /// 用 Impls 中实现 T 的类创建实例, 没有这样的类时返回 false
        /// </summary>
        public static bool TryCreateDefaultImplement<T>(out T impl)
        {
            var implType = typeof(Utils).Assembly.GetTypes().FirstOrDefault(
                t => t.Namespace == typeof(HelperFactory).Namespace
                    && t.IsClass
                    && !t.IsAbstract
                    && typeof(T).IsAssignableFrom(t)
            );
            if (implType == null)
            {
                impl = default;
                return false;
            }

            // Activator.CreateInstance needs a public parameterless constructor; without one it
            // throws rather than returning false.
            impl = (T)Activator.CreateInstance(implType);
            return true;
        }
    }
}
