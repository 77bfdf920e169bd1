/*
 * Wraps the native ad library behind one static entry point: Init stores the config, registers
 * eight native callbacks and then initializes the library, and GetAds requests ads and keeps them
 * as CurrentAds. The notice and download methods each forward a single native call. Native
 * callbacks report only an integer index, and each private handler looks that index up in
 * CurrentAds before raising the matching public event, so every event carries an EvritraAdsData
 * from the most recent GetAds call. LastResultCode holds the code from the latest Init, GetAds or
 * download call. Init must run before GetAds, because GetAds reads the stored config.
 */
using Torlavex.EvritraAdsSdk.Models;
using Torlavex.EvritraAdsSdk.Native;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Torlavex.EvritraAdsSdk
{
    /// <summary>
    /// Every member is static, so the loaded ads, result code, config and callback handles are
    /// shared process-wide by all callers.
    /// </summary>
    public static class EvritraAdsSdkHelper
    {
        /// <summary>
        /// 当前加载的广告数据
        /// </summary>
        public static ReadOnlyCollection<EvritraAdsData> CurrentAds { get; private set; } = null;
        /// <summary>
        /// 最后一次操作的结果代码
        /// </summary>
        public static int LastResultCode { get; private set; } = -1;

        /// <summary>
        /// Init sets this only when the native result code is 0, and Uninit clears it; while it is
        /// true, Init returns at once.
        /// </summary>
        private static bool s_initialized = false;
        /// <summary>
        /// Only Init and Uninit take this lock, so those two cannot overlap; GetAds, the notice and
        /// download methods and the callback handlers run without it.
        /// </summary>
        private static readonly object s_r_lock = new object();
        /// <summary>
        /// Captured by the first Init that gets past the early return; GetAds reads AppId and
        /// DefaultPosId from it, so it stays null until Init has run.
        /// </summary>
        private static EvritraAdsSdkConfig s_config = null;

        /// <summary>
        /// 是否已初始化
        /// </summary>
        public static bool IsInit => s_initialized;

        /// <summary>
        /// 初始化联盟广告SDK
        /// </summary>
        /// <param name="config">配置</param>
        /// <returns></returns>
        public static bool Init(EvritraAdsSdkConfig config)
        {
            lock (s_r_lock)
            {
                // A repeated Init after success returns true without calling the native library,
                // and the config passed on that call is ignored.
                if (s_initialized) return true;
                s_config = config;
                // Freeing any handles left from an earlier failed Init before allocating new ones
                // keeps one live GCHandle per callback slot; without this, a retry would overwrite
                // the old handles and leave them allocated.
                UnregisterCallbacks();
                // Callbacks are handed to the native library before its initialization call, so
                // they are already set when initialization runs.
                RegisterCallbacks();
                // A null DownloadPath is sent as an empty string, so the native side always
                // receives a string for the download path.
                EvritraAdsSdkWrapper.AD_InitializationAPI(s_config.AppId, s_config.Token, s_config.DownloadPath ?? string.Empty, out int error_code);
                LastResultCode = error_code;
                // Only result code 0 counts as success; any other code leaves the helper
                // uninitialized, so a later Init tries again with the new config.
                s_initialized = error_code == 0;
                return s_initialized;
            }
        }

        /// <summary>
        /// 不能反初始化，exe关闭时才可调用，部分API会导致应用卡死，部分API会导致应用闪退
        /// </summary>
        public static void Uninit()
        {
            lock (s_r_lock)
            {
                // The native teardown runs before the handles are freed, so the callback delegates
                // stay reachable for the whole native call.
                EvritraAdsSdkWrapper.AD_UnInitializationAPI();
                UnregisterCallbacks();
                s_initialized = false;
            }
        }

        #region CallbackEvents
        /// <summary>
        /// Each GCHandle keeps one callback delegate reachable while native code holds its function
        /// pointer; without it the garbage collector could reclaim the delegate and a later native
        /// callback would reach a collected delegate.
        /// </summary>
        private static GCHandle s_AdExposureCallbackFunctionHandle;
        private static GCHandle s_AdClickCallbackFunctionHandle;
        private static GCHandle s_AdDownloadingCallbackFunctionHandle;
        private static GCHandle s_AdDownloadingStateCallbackFunctionHandle;
        private static GCHandle s_AdDownloadedCallbackFunctionHandle;
        private static GCHandle s_AdInstallingCallbackFunctionHandle;
        private static GCHandle s_AdInstalledCallbackFunctionHandle;
        private static GCHandle s_AdEventTipsCallbackFunctionHandle;
        /// <summary>
        /// 如果返回的图片信息中没有事先声明自动曝光，这里必须通知sdk进行广告曝光
        /// </summary>
        public static event EvritraAdExposureCallbackFunction AdExposure;

        /// <summary>
        /// 广告被点击后回调
        /// </summary>
        public static event EvritraAdClickCallbackFunction AdClick;
        /// <summary>
        /// 广告通用通知，下载开始
        /// </summary>
        public static event EvritraAdDownloadingCallbackFunction AdDownloading;
        /// <summary>
        /// 广告文件下载回调
        /// </summary>
        public static event EvritraAdDownloadingStateCallbackFunction AdDownloadingStateChanged;
        /// <summary>
        /// 下载完成
        /// </summary>
        public static event EvritraAdDownloadedCallbackFunction AdDownloaded;
        /// <summary>
        /// 安装中
        /// </summary>
        public static event EvritraAdInstallingCallbackFunction AdInstalling;
        /// <summary>
        /// 安装完成
        /// </summary>
        public static event EvritraAdInstalledCallbackFunction AdInstalled;
        /// <summary>
        /// 广告相关事件提示信息
        /// </summary>
        public static event EvritraAdEventTipsCallbackFunction AdEventTips;

        /// <summary>
        /// 注册广告通知回调
        /// </summary>
        private static void RegisterCallbacks()
        {
            // Each block follows the same three steps: create the delegate for the private
            // handler, root it with a GCHandle stored in the matching field, then pass it to the
            // wrapper, which picks the 64-bit or 32-bit library.
            AdExposureCallbackFunction fExposureCallback = new AdExposureCallbackFunction(AdExposureCallback);
            s_AdExposureCallbackFunctionHandle = GCHandle.Alloc(fExposureCallback);
            EvritraAdsSdkWrapper.AD_ExposureCallbackAPI(fExposureCallback);

            AdClickCallbackFunction fClickCallback = new AdClickCallbackFunction(AdClickCallback);
            s_AdClickCallbackFunctionHandle = GCHandle.Alloc(fClickCallback);
            EvritraAdsSdkWrapper.AD_ClickCallbackAPI(fClickCallback);

            AdDownloadingCallbackFunction fDownloadingCallback = new AdDownloadingCallbackFunction(AdDownloadingCallback);
            s_AdDownloadingCallbackFunctionHandle = GCHandle.Alloc(fDownloadingCallback);
            EvritraAdsSdkWrapper.AD_DownloadingCallbackAPI(fDownloadingCallback);

            AdDownloadingStateCallbackFunction fDownloadingStateCallback = new AdDownloadingStateCallbackFunction(AdDownloadingStateCallback);
            s_AdDownloadingStateCallbackFunctionHandle = GCHandle.Alloc(fDownloadingStateCallback);
            EvritraAdsSdkWrapper.AD_DownloadingStateCallbackAPI(fDownloadingStateCallback);

            AdDownloadedCallbackFunction fDownloadedCallback = new AdDownloadedCallbackFunction(AdDownloadedCallback);
            s_AdDownloadedCallbackFunctionHandle = GCHandle.Alloc(fDownloadedCallback);
            EvritraAdsSdkWrapper.AD_DownloadedCallbackAPI(fDownloadedCallback);

            AdInstallingCallbackFunction fInstallingCallback = new AdInstallingCallbackFunction(AdInstallingCallback);
            s_AdInstallingCallbackFunctionHandle = GCHandle.Alloc(fInstallingCallback);
            EvritraAdsSdkWrapper.AD_InstallingCallbackAPI(fInstallingCallback);

            AdInstalledCallbackFunction fInstalledCallback = new AdInstalledCallbackFunction(AdInstalledCallback);
            s_AdInstalledCallbackFunctionHandle = GCHandle.Alloc(fInstalledCallback);
            EvritraAdsSdkWrapper.AD_InstalledCallbackAPI(fInstalledCallback);

            AdEventTipsCallbackFunction fEventTipsCallback = new AdEventTipsCallbackFunction(AdEventTipsCallback);
            s_AdEventTipsCallbackFunctionHandle = GCHandle.Alloc(fEventTipsCallback);
            EvritraAdsSdkWrapper.AD_EventTipsCallbackAPI(fEventTipsCallback);
        }

        /// <summary>
        /// 反注册广告通知回调
        /// </summary>
        private static void UnregisterCallbacks()
        {
            // The IsAllocated checks let this run when nothing was registered yet, as on the first
            // Init, because GCHandle.Free throws on a handle that was never allocated.
            if (s_AdExposureCallbackFunctionHandle.IsAllocated)
                s_AdExposureCallbackFunctionHandle.Free();
            if (s_AdClickCallbackFunctionHandle.IsAllocated)
                s_AdClickCallbackFunctionHandle.Free();
            if (s_AdDownloadingCallbackFunctionHandle.IsAllocated)
                s_AdDownloadingCallbackFunctionHandle.Free();
            if (s_AdDownloadingStateCallbackFunctionHandle.IsAllocated)
                s_AdDownloadingStateCallbackFunctionHandle.Free();
            if (s_AdDownloadedCallbackFunctionHandle.IsAllocated)
                s_AdDownloadedCallbackFunctionHandle.Free();
            if (s_AdInstallingCallbackFunctionHandle.IsAllocated)
                s_AdInstallingCallbackFunctionHandle.Free();
            if (s_AdInstalledCallbackFunctionHandle.IsAllocated)
                s_AdInstalledCallbackFunctionHandle.Free();
            if (s_AdEventTipsCallbackFunctionHandle.IsAllocated)
                s_AdEventTipsCallbackFunctionHandle.Free();
        }

        /// <summary>
        /// 通过索引获取广告数据
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns></returns>
        private static EvritraAdsData GetEvritraAdsDataByIndex(int index)
        {
            // Returns null when no ads are loaded or the index is outside 0 to Count-1; with 3
            // loaded ads, index 3 or -1 gives null, and the calling handler then raises no event.
            if (CurrentAds == null || CurrentAds.Count == 0)
                return null;
            if (index < 0 || index >= CurrentAds.Count)
                return null;
            return CurrentAds[index];
        }

        /// <summary>
        /// 广告曝光回调
        /// </summary>
        /// <param name="index">索引</param>
        private static void AdExposureCallback(int index)
        {
            // The native index is matched against the latest GetAds result; if GetAds has been
            // called again since, the index is looked up in the newer list.
            EvritraAdsData adsData = GetEvritraAdsDataByIndex(index);
            if (adsData == null) return;
            AdExposure?.Invoke(adsData);
        }

        /// <summary>
        /// 广告点击回调
        /// </summary>
        /// <param name="index">索引</param>
        private static void AdClickCallback(int index)
        {
            EvritraAdsData adsData = GetEvritraAdsDataByIndex(index);
            if (adsData == null) return;
            AdClick?.Invoke(adsData);
        }

        /// <summary>
        /// 广告下载回调
        /// </summary>
        /// <param name="index">索引</param>
        private static void AdDownloadingCallback(int index)
        {
            EvritraAdsData adsData = GetEvritraAdsDataByIndex(index);
            if (adsData == null) return;
            AdDownloading?.Invoke(adsData);
        }

        /// <summary>
        /// 广告下载进度发生变化回调
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="dProgress">进度</param>
        private static void AdDownloadingStateCallback(int index, double dProgress)
        {
            EvritraAdsData adsData = GetEvritraAdsDataByIndex(index);
            if (adsData == null) return;
            AdDownloadingStateChanged?.Invoke(adsData, dProgress);
        }

        /// <summary>
        /// 广告下载完成回调
        /// </summary>
        /// <param name="index">索引</param>
        private static void AdDownloadedCallback(int index)
        {
            EvritraAdsData adsData = GetEvritraAdsDataByIndex(index);
            if (adsData == null) return;
            AdDownloaded?.Invoke(adsData);
        }

        /// <summary>
        /// 广告开始安装回调
        /// </summary>
        /// <param name="index">索引</param>
        private static void AdInstallingCallback(int index)
        {
            EvritraAdsData adsData = GetEvritraAdsDataByIndex(index);
            if (adsData == null) return;
            AdInstalling?.Invoke(adsData);
        }

        /// <summary>
        /// 广告安装完成回调
        /// </summary>
        /// <param name="index">索引</param>
        private static void AdInstalledCallback(int index)
        {
            EvritraAdsData adsData = GetEvritraAdsDataByIndex(index);
            if (adsData == null) return;
            AdInstalled?.Invoke(adsData);
        }

        /// <summary>
        /// 广告事件提示回调
        /// </summary>
        /// <param name="data">事件数据</param>
        private static void AdEventTipsCallback(string data)
        {
            // Tip text goes straight to subscribers with no index lookup, so this event still
            // fires when no ads are loaded.
            AdEventTips?.Invoke(data);
        }
        #endregion

        /// <summary>
        /// 获取广告数据
        /// </summary>
        /// <param name="params">参数</param>
        /// <returns></returns>
        public static EvritraAdsData[] GetAds(EvritraAdParams @params = null)
        {
            // A null argument becomes default params: Count 1 and no PosId.
            if (@params == null)
                @params = new EvritraAdParams();
            // Count is clamped to the range 1 to 10 before the native call, and the clamped value
            // is written back into the caller's object: 0 becomes 1, 15 becomes 10, 4 stays 4.
            if (@params.Count < 1)
                @params.Count = 1;
            else if (@params.Count > 10)
                @params.Count = 10;
            // A null PosId falls back to the configured default; the chosen id is then stored in
            // every ad this call returns.
            string posId = @params.PosId ?? s_config.DefaultPosId;
            EvritraAdsSdkWrapper.AD_GetInformationAPI(s_config.AppId, posId, @params.Count,
                out int outActualNum, out int error_code, out AdsData[] adsData);
            // The code is recorded before any conversion, so it reflects the native request even
            // when no ads come back.
            LastResultCode = error_code;
            List<EvritraAdsData> ads = new List<EvritraAdsData>();
            // adsData is null when the native result code was nonzero, and that case yields an
            // empty array here.
            if (adsData != null && adsData.Length > 0)
            {
                for (int i = 0; i < adsData.Length; i++)
                {
                    // The loop position i becomes the ad's Index, which is the number native
                    // callbacks pass back, and it also selects the ad's slot group in the caps
                    // table.
                    ads.Add(new EvritraAdsData(adsData[i], posId, i));
                }
            }
            EvritraAdsData[] result = ads.ToArray();
            // CurrentAds is replaced on every call, failures included, and a failure leaves it
            // empty; callbacks that refer to earlier ads then resolve against the new list or are
            // dropped.
            CurrentAds = new ReadOnlyCollection<EvritraAdsData>(result);
            return result;
        }

        /// <summary>
        /// 已呈现广告通知接口
        /// </summary>
        /// <param name="adControl">广告控制</param>
        public static void LoadedNotice(EvritraAdControl adControl)
        {
            // The control's fields are copied into a local struct, which is passed by reference to
            // the native call; native changes land in the local copy, not in adControl.
            AdControl c = new AdControl();
            adControl.GetAdControl(ref c);
            EvritraAdsSdkWrapper.AD_LoadedNoticeAPI(ref c);
        }

        /// <summary>
        /// 广告图片点击后响应跳转
        /// </summary>
        /// <param name="adControl">广告控制</param>
        public static void BindAddToView(EvritraAdControl adControl)
        {
            // Uses the same copy-then-pass-by-reference pattern as LoadedNotice.
            AdControl c = new AdControl();
            adControl.GetAdControl(ref c);
            EvritraAdsSdkWrapper.AD_BindAddToViewAPI(ref c);
        }

        /// <summary>
        /// 取消下载接口，直接删除下载文件
        /// </summary>
        public static bool DownloadCancel()
        {
            // Returns true only for result code 0 and stores the code in LastResultCode, just as
            // DownloadPause and DownloadResume do.
            int lastResultCode = EvritraAdsSdkWrapper.AD_DownloadCancelAPI();
            LastResultCode = lastResultCode;
            return lastResultCode == 0;
        }

        /// <summary>
        /// 暂停下载任务
        /// </summary>
        public static bool DownloadPause()
        {
            int lastResultCode = EvritraAdsSdkWrapper.AD_DownloadPauseAPI();
            LastResultCode = lastResultCode;
            return lastResultCode == 0;
        }

        /// <summary>
        /// 继续下载任务
        /// </summary>
        public static bool DownloadResume()
        {
            int lastResultCode = EvritraAdsSdkWrapper.AD_DownloadResumeAPI();
            LastResultCode = lastResultCode;
            return lastResultCode == 0;
        }
    }
}
