namespace Torlavex.EvritraAdsSdk.Models
{
    /// <summary>
    /// 广告交互类型
    /// </summary>
    public enum AdsInteractTypes : int
    {
        /// <summary>
        /// 未知类型
        /// </summary>
        ADS_UNKNOWNTYPES = 0,

        /// <summary>
        /// 原生渲染
        /// </summary>
        ADS_NATIVERENDER = 1,

        /// <summary>
        /// 图文信息流模板
        /// </summary>
        ADS_INFORFLOWTEM = 2,
    }
}
