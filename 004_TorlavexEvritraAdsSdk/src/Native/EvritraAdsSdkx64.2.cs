using System;
using System.Runtime.InteropServices;

namespace Torlavex.EvritraAdsSdk.Native;

public static class EvritraAdsSdkx64
{
    private const string SDKFileName = "EvritraAdsSdk\\x64\\lx-ad-sdk.dll";
    
    /// <summary>
    /// 曝光回调API
    /// </summary>
    [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_ExposureCallbackAPI(AdExposureCallbackFunction callback);

    /// <summary>
    /// 点击回调API
    /// </summary>
    [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_ClickCallbackAPI(AdClickCallbackFunction callback);
    /// <summary>
    /// 进度回调API
    /// </summary>
    [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_DownloadingCallbackAPI(AdDownloadingCallbackFunction callback);
    /// <summary>
    /// 下载状态回调API
    /// </summary>
    [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_DownloadingStateCallbackAPI(AdDownloadingStateCallbackFunction callback);
    /// <summary>
    /// 下载完成回调API
    /// </summary>
    [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_DownloadedCallbackAPI(AdDownloadedCallbackFunction callback);
    /// <summary>
    /// 安装中回调API
    /// </summary>
    [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_InstallingCallbackAPI(AdInstallingCallbackFunction callback);
    /// <summary>
    /// 安装完成回调API
    /// </summary>
    [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_InstalledCallbackAPI(AdInstalledCallbackFunction callback);
    /// <summary>
    /// 事件强提示回调API
    /// </summary>
    [DllImport(SDKFileName, CharSet = CharSet.Unicode,CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_EventTipsCallbackAPI(AdEventTipsCallbackFunction callback);

    /// <summary>
    /// SDK初始化API
    /// </summary>
    [DllImport(SDKFileName, CharSet = CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_InitializationAPI([In][MarshalAs(UnmanagedType.LPWStr)] string strAppId,[In][MarshalAs(UnmanagedType.LPWStr)] string strToken,[In][MarshalAs(UnmanagedType.LPWStr)] string strDLoadPath, out int outParam);

    
    /// <summary>
    /// 广告获取API
    /// </summary>
    /// <param name="adsNum">广告请求数量</param>
    /// <param name="outActualNum">广告返回数量</param>
    /// <param name="outParam">错误码</param>
    /// <param name="outpAdsData">广告信息</param>
    [DllImport(SDKFileName, CharSet = CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_GetInformationAPI([In][MarshalAs(UnmanagedType.LPWStr)] string strAppId,[In][MarshalAs(UnmanagedType.LPWStr)] string strPosId,[In] int adsNum,out int outActualNum,out int outParam,out IntPtr outpAdsData);
    
    /// <summary>
    /// 事件通知已从SDK获取到广告物料信息，通知SDK广告已加载，可以进行下一步UI对接：如展示
    /// </summary>
    /// <param name="adControl">广告信息</param>
    [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_LoadedNoticeAPI(ref AdControl adControl);
    /// <summary>
    /// 当下载弹窗被点击后，操作绑定到当前应用
    /// </summary>
    /// <param name="adControl">广告信息</param>
    [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_BindAddToViewAPI(ref AdControl adControl);
    
    /// <summary>
    /// 下载暂停API
    /// </summary>
    [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
    public static extern int AD_DownloadPauseAPI();
    
    /// <summary>
    /// 下载恢复API
    /// </summary>
    [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
    public static extern int AD_DownloadResumeAPI();
    
    /// <summary>
    /// 下载取消API
    /// </summary>
    [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
    public static extern int AD_DownloadCancelAPI();
    
    /// <summary>
    /// 回收SDK资源，退出组件时调用防止内存泄漏
    /// </summary>
    [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
    public static extern void AD_UnInitializationAPI();
}
