/*
 * Contract for resolving helpers by interface: Register binds each IHelper-derived interface to an
 * implementation type that must derive from it, and Create and Get resolve that binding.
 */
namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 帮助类工厂: 按接口注册实现, 创建新实例或取单例
    /// </summary>
    public interface IHelperFactory
    {
        void Register<TInterface, TImpl>()
            where TInterface : IHelper
            where TImpl : TInterface;

        TInterface Create<TInterface>()
            where TInterface : IHelper;

        TInterface Get<TInterface>()
            where TInterface : IHelper;
    }
}
