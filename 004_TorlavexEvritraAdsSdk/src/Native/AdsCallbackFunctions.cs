using System.Runtime.InteropServices;

namespace Torlavex.EvritraAdsSdk.Native
{
    /// <summary>
    /// 广告曝光回调
    /// </summary>
    /// <param name="index">索引</param>
    public delegate void AdExposureCallbackFunction(int index);

    /// <summary>
    /// 广告点击回调
    /// </summary>
    /// <param name="index">索引</param>
    public delegate void AdClickCallbackFunction(int index);

    /// <summary>
    /// 广告下载回调
    /// </summary>
    /// <param name="index">索引</param>
    public delegate void AdDownloadingCallbackFunction(int index);

    /// <summary>
    /// 广告下载进度回调
    /// </summary>
    /// <param name="index">索引</param>
    /// <param name="dProgress">进度</param>
    public delegate void AdDownloadingStateCallbackFunction(int index, double dProgress);

    /// <summary>
    /// 广告下载完成回调
    /// </summary>
    /// <param name="index">索引</param>
    public delegate void AdDownloadedCallbackFunction(int index);

    /// <summary>
    /// 广告安装中回调
    /// </summary>
    /// <param name="index">索引</param>
    public delegate void AdInstallingCallbackFunction(int index);

    /// <summary>
    /// 广告安装完成回调
    /// </summary>
    /// <param name="index">索引</param>
    public delegate void AdInstalledCallbackFunction(int index);

    /// <summary>
    /// 广告事件提示信息回调
    /// </summary>
    /// <param name="szData">数据</param>
    public delegate void AdEventTipsCallbackFunction([MarshalAs(UnmanagedType.LPWStr)] string szData);
}
