using Torlavex.EvritraAdsSdk.Models;
using System;
using System.Runtime.InteropServices;

namespace Torlavex.EvritraAdsSdk.Native
{
    /// <summary>
    /// x64位联盟广告SDK
    /// </summary>
    public static class EvritraAdsSdkx64
    {
        private const string SDKFileName = "EvritraAdsSdk\\x64\\lx-ad-sdk.dll";

        #region 事件回调接口
        /// <summary>
        /// 设置 广告曝光事件回调
        /// 曝光回调API
        /// </summary>
        /// <param name="callback"></param>
        [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_ExposureCallbackAPI(AdExposureCallbackFunction callback);

        /// <summary>
        /// 设置 广告点击事件回调
        /// 点击回调API
        /// </summary>
        /// <param name="callback"></param>
        [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_ClickCallbackAPI(AdClickCallbackFunction callback);

        /// <summary>
        /// 设置 广告下载事件回调
        /// 进度回调API
        /// </summary>
        /// <param name="callback"></param>
        [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_DownloadingCallbackAPI(AdDownloadingCallbackFunction callback);

        /// <summary>
        /// 设置 广告下载进度发生变化回调
        /// 下载状态回调API
        /// </summary>
        /// <param name="callback"></param>
        [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_DownloadingStateCallbackAPI(AdDownloadingStateCallbackFunction callback);

        /// <summary>
        /// 设置 广告下载完成回调
        /// 下载完成回调API
        /// </summary>
        /// <param name="callback"></param>
        [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_DownloadedCallbackAPI(AdDownloadedCallbackFunction callback);

        /// <summary>
        /// 设置 广告安装中回调
        /// 安装中回调API
        /// </summary>
        /// <param name="callback"></param>
        [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_InstallingCallbackAPI(AdInstallingCallbackFunction callback);

        /// <summary>
        /// 设置 广告安装完成回调
        /// 安装完成回调API
        /// </summary>
        /// <param name="callback"></param>
        [DllImport(SDKFileName, CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_InstalledCallbackAPI(AdInstalledCallbackFunction callback);

        /// <summary>
        /// 设置 广告事件提示信息回调
        /// 事件强提示回调API
        /// </summary>
        /// <param name="callback"></param>
        [DllImport(SDKFileName, CharSet = CharSet.Unicode,CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_EventTipsCallbackAPI(AdEventTipsCallbackFunction callback);
        #endregion

        #region 广告请求与呈现API
        /// <summary>
        /// 初始化 广告库唯一入口，必须第1个调用
        /// SDK初始化API
        /// </summary>
        /// <param name="strAppId">应用ID</param>
        /// <param name="strToken">应用密匙</param>
        /// <param name="strDLoadPath">应用下载地址、可为空</param>
        /// <param name="outParam">返回：调用结果代码</param>
        [DllImport(SDKFileName, CharSet = CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_InitializationAPI([In][MarshalAs(UnmanagedType.LPWStr)] string strAppId,[In][MarshalAs(UnmanagedType.LPWStr)] string strToken,[In][MarshalAs(UnmanagedType.LPWStr)] string strDLoadPath, out int outParam);

        /// <summary>
        /// 请求广告信息，后续所有广告接口，必须先调用此接口
        /// 广告获取API
        /// </summary>
        /// <param name="strAppId">应用ID</param>
        /// <param name="strPosId">广告位置</param>
        /// <param name="adsNum">需要广告数量（注：输入1-10，如果小于1默认按1，大于10的按照10做处理）</param>
        /// <param name="outActualNum">返回：实际广告数量（注：如果实际条数>0，表示本次请求获取到广告数据，outActualNum条数就指定outpAdsData中的实际条数）</param>
        /// <param name="outParam">返回：调用结果代码</param>
        /// <param name="outpAdsData">返回：广告信息数组</param>
        [DllImport(SDKFileName, CharSet = CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_GetInformationAPI([In][MarshalAs(UnmanagedType.LPWStr)] string strAppId,[In][MarshalAs(UnmanagedType.LPWStr)] string strPosId,[In] int adsNum,out int outActualNum,out int outParam,out IntPtr outpAdsData);

        /// <summary>
        /// 开始呈现广告图片及相关素材，呈现成功后通知sdk
        /// 事件通知已从SDK获取到广告物料信息，通知SDK广告已加载，可以进行下一步UI对接：如展示
        /// </summary>
        /// <param name="adControl">广告控制</param>
        [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_LoadedNoticeAPI(ref AdControl adControl);

        /// <summary>
        /// 广告图片点击后响应跳转
        /// 当下载弹窗被点击后，操作绑定到当前应用
        /// </summary>
        /// <param name="adControl">广告控制</param>
        [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_BindAddToViewAPI(ref AdControl adControl);

        /// <summary>
        /// 暂停下载任务
        /// 下载暂停API
        /// </summary>
        /// <returns></returns>
        [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
        public static extern int AD_DownloadPauseAPI();

        /// <summary>
        /// 继续下载任务
        /// 下载恢复API
        /// </summary>
        /// <returns></returns>
        [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
        public static extern int AD_DownloadResumeAPI();

        /// <summary>
        /// 取消下载任务
        /// 下载取消API
        /// </summary>
        /// <returns></returns>
        [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
        public static extern int AD_DownloadCancelAPI();

        /// <summary>
        /// 反初始化
        /// 回收SDK资源，退出组件时调用防止内存泄漏
        /// </summary>
        [DllImport(SDKFileName,CallingConvention=CallingConvention.Cdecl)]
        public static extern void AD_UnInitializationAPI();
        #endregion
    }
}
