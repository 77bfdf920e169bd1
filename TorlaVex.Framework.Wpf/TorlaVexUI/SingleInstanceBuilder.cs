/*
 * Each closed type T gets one instance, which Lazy creates thread-safely on the first Get; the
 * nonPublic flag allows private constructors.
 */
using System;

namespace TorlaVexUI
{
    /// <summary>
    /// 进程内单例，首次 Get 时创建（可为非公共构造函数）
    /// </summary>
    public static class SingleInstanceBuilder<T> where T : class
    {
        private static readonly Lazy<T> Instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Get() => Instance.Value;
    }
}
