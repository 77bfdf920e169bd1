namespace Torlavex.Models.App
{
    /// <summary>
    /// 账号类型
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// 游客（未登录，按设备识别）
        /// </summary>
        Tourist,

        /// <summary>
        /// 离线游客（连不上账号服务时的游客）
        /// </summary>
        Offlinetourist,

        /// <summary>
        /// 已登录的账号
        /// </summary>
        Normal,
    }
}
