/*
 * Stores service implementations in a process-wide dictionary keyed by interface type, with every
 * read and write done under one lock.
 */
using System;
using System.Collections.Generic;

namespace TorlaVex.AccountPay {
    /// <summary>
    /// 简化的服务管理器 - 用于业务逻辑代理
    /// </summary>
    public static class ServiceManager {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private static readonly object _lock = new object();

        /// <summary>
        /// 注册服务实现
        /// </summary>
        public static void RegisterService<TInterface>(TInterface implementation) where TInterface : class {
            lock (_lock) {
                // Registering the same interface again replaces the earlier implementation.
                // Registering null still counts for IsServiceRegistered, but GetService then
                // returns null.
                _services[typeof(TInterface)] = implementation;
            }
        }

        /// <summary>
        /// 获取服务实现
        /// </summary>
        public static TInterface GetService<TInterface>() where TInterface : class {
            lock (_lock) {
                if (_services.TryGetValue(typeof(TInterface), out var service)) {
                    // Returns null both when nothing is registered and when the stored object is
                    // not a TInterface.
                    return service as TInterface;
                }
                return null;
            }
        }

        /// <summary>
        /// 检查服务是否已注册
        /// </summary>
        public static bool IsServiceRegistered<TInterface>() {
            lock (_lock) {
                return _services.ContainsKey(typeof(TInterface));
            }
        }

        /// <summary>
        /// 卸载服务
        /// </summary>
        public static void UnregisterService<TInterface>() {
            lock (_lock) {
                _services.Remove(typeof(TInterface));
            }
        }

        /// <summary>
        /// 清空所有服务
        /// </summary>
        public static void Clear() {
            lock (_lock) {
                _services.Clear();
            }
        }
    }
}
