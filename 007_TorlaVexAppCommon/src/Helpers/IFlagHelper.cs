/*
 * Contract for named on/off flags kept under FlagDirectory, which can each be set, removed or
 * tested by name.
 */
namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 以用户配置目录下的标记文件保存的开关
    /// </summary>
    public interface IFlagHelper : IHelper
    {
        string FlagDirectory { get; }

        bool SetFlag(string name);

        bool RemoveFlag(string name);

        bool HasFlag(string name);
    }
}
