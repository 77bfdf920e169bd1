namespace Torlavex.EvritraAdsSdk.Models
{
    /// <summary>
    /// 联盟广告参数
    /// </summary>
    public class EvritraAdParams
    {
        /// <summary>
        /// 广告位id，非必须
        /// </summary>
        public string PosId { get; set; }

        /// <summary>
        /// 广告数量
        /// </summary>
        public int Count { get; set; } = 1;
    }
}
