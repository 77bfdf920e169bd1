namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 帮助类标记接口, IHelperFactory 只注册和创建它的子接口
    /// </summary>
    public interface IHelper
    {
    }
}
