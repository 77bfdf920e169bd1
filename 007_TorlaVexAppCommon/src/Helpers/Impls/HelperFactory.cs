using System;
using System.Collections.Generic;
using System.Management.Instrumentation;

namespace TorlaVex.AppCommon.Helpers.Impls
{
    public class HelperFactory : IHelperFactory
    {
        private readonly Dictionary<Type, Type> r_interfaceDic = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> r_singleInstances = new Dictionary<Type, object>();

        public void Register<TInterface, TImpl>()
            where TInterface : IHelper
            where TImpl : TInterface
        {
            lock (this)
            {
                var interfaceType = typeof(TInterface);
                Verify.ThrowIf(!interfaceType.IsInterface, "TInterface must be interface");

                var implType = typeof(TImpl);

                // 注册的实现会覆盖之前的实现
                r_interfaceDic[interfaceType] = implType;

                // 同时会清除单例实例
                r_singleInstances.Remove(interfaceType);
            }
        }

        // Mono's System.Core lacks this type, and a method naming it fails there as a whole
        private static Exception NotFound() => new InstanceNotFoundException();

        public TInterface Create<TInterface>()
            where TInterface : IHelper
        {
            lock (this)
            {
                if (r_interfaceDic.TryGetValue(typeof(TInterface), out Type implType))
                {
                    return (TInterface)Activator.CreateInstance(implType);
                }

                if (Utils.TryCreateDefaultImplement<TInterface>(out var impl))
                {
                    return impl;
                }

                throw NotFound();
            }
        }

        public TInterface Get<TInterface>()
            where TInterface : IHelper
        {
            lock (this)
            {
                if (r_singleInstances.TryGetValue(typeof(TInterface), out object impl))
                {
                    return (TInterface)impl;
                }

                TInterface newImpl;
                if (r_interfaceDic.TryGetValue(typeof(TInterface), out Type implType))
                {
                    newImpl = (TInterface)Activator.CreateInstance(implType);
                }
                else
                {
                    if (Utils.TryCreateDefaultImplement<TInterface>(out var defaultImpl))
                    {
                        newImpl = defaultImpl;
                    }
                    else
                    {
                        throw NotFound();
                    }
                }

                r_singleInstances[typeof(TInterface)] = newImpl;
                return newImpl;
            }
        }
    }
}
