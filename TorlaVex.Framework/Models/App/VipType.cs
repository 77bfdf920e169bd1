namespace Torlavex.Models.App
{
    /// <summary>
    /// 会员套餐类型
    /// </summary>
    public enum VipType
    {
        Month = 1,
        Season = 2,
        Year = 3,
        /// <summary>
        /// 年度会员的另一名称
        /// </summary>
        Annual = Year,
        Forever = 4,
    }
}
