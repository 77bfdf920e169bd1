using Torlavex.EvritraAdsSdk.Models;

namespace Torlavex.EvritraAdsSdk
{
    /// <summary>
    /// 广告曝光通知Handle
    /// </summary>
    /// <param name="adsData">广告数据</param>
    public delegate void EvritraAdExposureCallbackFunction(EvritraAdsData adsData);

    /// <summary>
    /// 广告点击通知Handle
    /// </summary>
    /// <param name="adsData">广告数据</param>
    public delegate void EvritraAdClickCallbackFunction(EvritraAdsData adsData);

    /// <summary>
    /// 广告下载通知Handle
    /// </summary>
    /// <param name="adsData">广告数据</param>
    public delegate void EvritraAdDownloadingCallbackFunction(EvritraAdsData adsData);

    /// <summary>
    /// 广告下载状态通知Handle
    /// </summary>
    /// <param name="adsData">广告数据</param>
    /// <param name="dProgress">进度</param>
    public delegate void EvritraAdDownloadingStateCallbackFunction(EvritraAdsData adsData, double dProgress);

    /// <summary>
    /// 广告下载完成通知Handle
    /// </summary>
    /// <param name="adsData">广告数据</param>
    public delegate void EvritraAdDownloadedCallbackFunction(EvritraAdsData adsData);

    /// <summary>
    /// 广告安装通知Handle
    /// </summary>
    /// <param name="adsData">广告数据</param>
    public delegate void EvritraAdInstallingCallbackFunction(EvritraAdsData adsData);

    /// <summary>
    /// 广告安装完成通知Handle
    /// </summary>
    /// <param name="adsData">广告数据</param>
    public delegate void EvritraAdInstalledCallbackFunction(EvritraAdsData adsData);

    /// <summary>
    /// 广告提示信息事件下发通知Handle
    /// </summary>
    /// <param name="szData">数据</param>
    public delegate void EvritraAdEventTipsCallbackFunction(string szData);
}
