/*
 * Routes every call to the native ad library through either the 64-bit or the 32-bit import class,
 * chosen on each call by Environment.Is64BitProcess, so one build works in either process type.
 * Most methods forward their arguments unchanged. AD_GetInformationAPI also copies the native
 * array of ad records into a managed array and frees the native buffer. The callback setters pass
 * plain delegates, so callers must keep those delegates alive for as long as native code may call
 * them.
 */
using Torlavex.EvritraAdsSdk.Models;
using System;
using System.Runtime.InteropServices;

namespace Torlavex.EvritraAdsSdk.Native
{
    /// <summary>
    /// 三方应用广告SDK的封装
    /// </summary>
    public static class EvritraAdsSdkWrapper
    {
        #region 事件回调接口
        /// <summary>
        /// 设置 广告曝光事件回调
        /// </summary>
        /// <param name="callback"></param>
        public static void AD_ExposureCallbackAPI(AdExposureCallbackFunction callback)
        {
            // The same bitness check repeats in every method; a process's bitness is fixed, so
            // only the matching DLL is loaded, on its first call.
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_ExposureCallbackAPI(callback);
            else
                EvritraAdsSdkx86.AD_ExposureCallbackAPI(callback);
        }

        /// <summary>
        /// 设置 广告点击事件回调
        /// </summary>
        /// <param name="callback"></param>
        public static void AD_ClickCallbackAPI(AdClickCallbackFunction callback)
        {
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_ClickCallbackAPI(callback);
            else
                EvritraAdsSdkx86.AD_ClickCallbackAPI(callback);
        }

        /// <summary>
        /// 设置 广告下载事件回调
        /// </summary>
        /// <param name="callback"></param>
        public static void AD_DownloadingCallbackAPI(AdDownloadingCallbackFunction callback)
        {
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_DownloadingCallbackAPI(callback);
            else
                EvritraAdsSdkx86.AD_DownloadingCallbackAPI(callback);
        }

        /// <summary>
        /// 设置 广告下载进度发生变化回调
        /// </summary>
        /// <param name="callback"></param>
        public static void AD_DownloadingStateCallbackAPI(AdDownloadingStateCallbackFunction callback)
        {
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_DownloadingStateCallbackAPI(callback);
            else
                EvritraAdsSdkx86.AD_DownloadingStateCallbackAPI(callback);
        }

        /// <summary>
        /// 设置 广告下载完成回调
        /// </summary>
        /// <param name="callback"></param>
        public static void AD_DownloadedCallbackAPI(AdDownloadedCallbackFunction callback)
        {
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_DownloadedCallbackAPI(callback);
            else
                EvritraAdsSdkx86.AD_DownloadedCallbackAPI(callback);
        }

        /// <summary>
        /// 设置 广告安装中回调
        /// </summary>
        /// <param name="callback"></param>
        public static void AD_InstallingCallbackAPI(AdInstallingCallbackFunction callback)
        {
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_InstallingCallbackAPI(callback);
            else
                EvritraAdsSdkx86.AD_InstallingCallbackAPI(callback);
        }

        /// <summary>
        /// 设置 广告安装完成回调
        /// </summary>
        /// <param name="callback"></param>
        public static void AD_InstalledCallbackAPI(AdInstalledCallbackFunction callback)
        {
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_InstalledCallbackAPI(callback);
            else
                EvritraAdsSdkx86.AD_InstalledCallbackAPI(callback);
        }

        /// <summary>
        /// 设置 广告事件提示信息回调
        /// </summary>
        /// <param name="callback"></param>
        public static void AD_EventTipsCallbackAPI(AdEventTipsCallbackFunction callback)
        {
            // This import is declared with a Unicode character set, so the tip text arrives
            // through the callback as a UTF-16 string.
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_EventTipsCallbackAPI(callback);
            else
                EvritraAdsSdkx86.AD_EventTipsCallbackAPI(callback);
        }
        #endregion

        #region 广告请求与呈现API
        /// <summary>
        /// 初始化 广告库唯一入口，必须第1个调用
        /// </summary>
        /// <param name="strAppId">应用ID</param>
        /// <param name="strToken">应用密匙</param>
        /// <param name="strDLoadPath">应用下载地址、可为空</param>
        /// <param name="outParam">返回：调用结果代码</param>
        public static void AD_InitializationAPI(string strAppId, string strToken, string strDLoadPath, out int outParam)
        {
            // The native result code comes back through outParam; the helper treats 0 as success.
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_InitializationAPI(strAppId, strToken, strDLoadPath, out outParam);
            else
                EvritraAdsSdkx86.AD_InitializationAPI(strAppId, strToken, strDLoadPath, out outParam);
        }

        /// <summary>
        /// 请求广告信息，后续所有广告接口，必须先调用此接口
        /// </summary>
        /// <param name="strAppId">应用ID</param>
        /// <param name="strPosId">广告位置</param>
        /// <param name="adsNum">需要广告数量（注：输入1-10，如果小于1默认按1，大于10的按照10做处理）</param>
        /// <param name="outActualNum">返回：实际广告数量（注：如果实际条数>0，表示本次请求获取到广告数据，outActualNum条数就指定outpAdsData中的实际条数）</param>
        /// <param name="outParam">返回：调用结果代码</param>
        /// <param name="outpAdsData">返回：广告信息数组</param>
        public static void AD_GetInformationAPI(
            string strAppId,
            string strPosId,
            int adsNum,
             out int outActualNum,
            out int outParam,
            out AdsData[] outpAdsData)
        {
            // Starts at zero, so the finally block frees nothing if the native call throws before
            // it sets a pointer.
            IntPtr pAdsData = IntPtr.Zero;
            try
            {
                // The marshalled size of one record, used as the stride for walking the native
                // array and computed with the struct's Pack = 8 layout.
                int size = Marshal.SizeOf<AdsData>();
                if (Environment.Is64BitProcess)
                    EvritraAdsSdkx64.AD_GetInformationAPI(strAppId, strPosId, adsNum, out outActualNum, out outParam, out pAdsData);
                else
                    EvritraAdsSdkx86.AD_GetInformationAPI(strAppId, strPosId, adsNum, out outActualNum, out outParam, out pAdsData);
                // Records are read only on result code 0; for any other code outpAdsData is null,
                // and outActualNum keeps whatever the native side set.
                if (outParam == 0)
                {
                    // outActualNum, not the requested count, sizes the array, so a result of 0
                    // gives an empty array rather than null.
                    outpAdsData = new AdsData[outActualNum];
                    for (int i = 0; i < outActualNum; i++)
                    {
                        // Record i starts i * size bytes past the base pointer; with a stride S,
                        // the third record (i = 2) sits at base + 2S.
                        IntPtr item = IntPtr.Add(pAdsData, i * size);
                        // PtrToStructure copies the record, including its 100 caps pointers, into
                        // managed memory; the string pointers inside it still refer to native
                        // memory.
                        outpAdsData[i] = Marshal.PtrToStructure<AdsData>(item);
                    }
                }
                else
                    outpAdsData = null;
            }
            finally
            {
                // The buffer is released with FreeHGlobal after copying, whether the call
                // succeeded, failed or threw, so callers never receive pAdsData itself.
                if (pAdsData != IntPtr.Zero)
                    Marshal.FreeHGlobal(pAdsData);
            }
        }

        /// <summary>
        /// 开始呈现广告图片及相关素材，呈现成功后通知sdk
        /// </summary>
        /// <param name="adControl">广告控制</param>
        public static void AD_LoadedNoticeAPI(ref AdControl adControl)
        {
            // adControl is passed by reference, so any change the native side makes lands in the
            // caller's struct.
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_LoadedNoticeAPI(ref adControl);
            else
                EvritraAdsSdkx86.AD_LoadedNoticeAPI(ref adControl);
        }

        /// <summary>
        /// 广告图片点击后响应跳转
        /// </summary>
        /// <param name="adControl">广告控制</param>
        public static void AD_BindAddToViewAPI(ref AdControl adControl)
        {
            // Takes the same by-reference struct as AD_LoadedNoticeAPI.
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_BindAddToViewAPI(ref adControl);
            else
                EvritraAdsSdkx86.AD_BindAddToViewAPI(ref adControl);
        }

        /// <summary>
        /// 暂停下载任务
        /// </summary>
        /// <returns></returns>
        public static int AD_DownloadPauseAPI()
        {
            // Returns the native result code unchanged; the helper maps 0 to success.
            if (Environment.Is64BitProcess)
                return EvritraAdsSdkx64.AD_DownloadPauseAPI();
            else
                return EvritraAdsSdkx86.AD_DownloadPauseAPI();
        }

        /// <summary>
        /// 继续下载任务
        /// </summary>
        /// <returns></returns>
        public static int AD_DownloadResumeAPI()
        {
            if (Environment.Is64BitProcess)
                return EvritraAdsSdkx64.AD_DownloadResumeAPI();
            else
                return EvritraAdsSdkx86.AD_DownloadResumeAPI();
        }

        /// <summary>
        /// 取消下载任务
        /// </summary>
        /// <returns></returns>
        public static int AD_DownloadCancelAPI()
        {
            // Like pause and resume, this passes the native result code back as is.
            if (Environment.Is64BitProcess)
                return EvritraAdsSdkx64.AD_DownloadCancelAPI();
            else
                return EvritraAdsSdkx86.AD_DownloadCancelAPI();
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public static void AD_UnInitializationAPI()
        {
            // This method checks no state itself; the helper decides when it runs and frees its
            // callback handles afterwards.
            if (Environment.Is64BitProcess)
                EvritraAdsSdkx64.AD_UnInitializationAPI();
            else
                EvritraAdsSdkx86.AD_UnInitializationAPI();
        }
        #endregion
    }
}
