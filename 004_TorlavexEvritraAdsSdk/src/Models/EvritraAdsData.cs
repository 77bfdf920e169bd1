/*
 * Builds a managed snapshot of one native ad record. The constructor turns every string pointer
 * into a managed string, or null where the pointer is zero, and gathers this ad's caps entries.
 * The object keeps no native pointer afterwards. Tag is the only settable property, and every
 * other property is get-only.
 */
using Torlavex.EvritraAdsSdk.Native;
using System;

namespace Torlavex.EvritraAdsSdk.Models
{
    /// <summary>
    /// 广告数据
    /// </summary>
    public class EvritraAdsData
    {
        /// <summary>
        /// Starts as an empty array, so it is never null; the constructor replaces it with the
        /// entries found in this ad's ten-slot group, and that result may also be empty.
        /// </summary>
        public string[] AdsCaps { get; } = new string[0];

        /// <summary>
        /// index is both the ad's position within one GetAds result and its group number in the
        /// caps table, so index 0 reads caps slots 0 to 9; posId is the id the request used, not a
        /// value read from the record.
        /// </summary>
        public EvritraAdsData(AdsData adsData, string posId, int index)
        {
            // Index and PosId let event subscribers tell which request and which position an ad
            // came from, because the native callbacks carry only the index.
            Index = index;
            PosId = posId;
            // Each field is read through GetString, so a missing field shows up as null rather
            // than an empty string.
            AdImage = EvritraSdkUtils.GetString(adsData.strImage);
            AdLogo = EvritraSdkUtils.GetString(adsData.strAdLogo);
            AdStyle = EvritraSdkUtils.GetString(adsData.strAdStyle);
            AdTitle = EvritraSdkUtils.GetString(adsData.strAdTitle);
            AdDescri = EvritraSdkUtils.GetString(adsData.strAdDescri);
            SID = EvritraSdkUtils.GetString(adsData.strSID);
            SName = EvritraSdkUtils.GetString(adsData.strSName);
            SVersion = EvritraSdkUtils.GetString(adsData.strSVersion);
            SFSize = EvritraSdkUtils.GetString(adsData.strSFSize);
            SLogoIcon = EvritraSdkUtils.GetString(adsData.strSLogoIcon);
            SDownload = EvritraSdkUtils.GetString(adsData.strSDownload);
            SDownloadFile = EvritraSdkUtils.GetString(adsData.strSDownloadFile);
            SDownloadCount = EvritraSdkUtils.GetString(adsData.strSDownloadCount);
            SUpdateLog = EvritraSdkUtils.GetString(adsData.strSUpdateLog);
            SShelvTime = EvritraSdkUtils.GetString(adsData.strSShelvTime);
            SScore = EvritraSdkUtils.GetString(adsData.strSScore);
            SClass = EvritraSdkUtils.GetString(adsData.strSClass);
            // The caps group is chosen by index, not taken from a per-record count field; the
            // count member of AdsCaps is not read here.
            AdsCaps = EvritraSdkUtils.GetStringArray(adsData.adsCaps, index);
        }

        /// <summary>
        /// 广告索引
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// 广告位Id
        /// </summary>
        public string PosId { get; }

        /// <summary>
        /// 展示图链接地址
        /// </summary>
        public string AdImage { get; }

        /// <summary>
        /// 广告logo
        /// </summary>
        public string AdLogo { get; }

        /// <summary>
        /// 广告样式名
        /// </summary>
        public string AdStyle { get; }

        /// <summary>
        /// 广告标题
        /// </summary>
        public string AdTitle { get; }

        /// <summary>
        /// 广告文案
        /// </summary>
        public string AdDescri { get; }

        /// <summary>
        /// 广告应用ID
        /// </summary>
        public string SID { get; }

        /// <summary>
        /// 广告应用名称
        /// </summary>
        public string SName { get; }

        /// <summary>
        /// 广告应用版本
        /// </summary>
        public string SVersion { get; }

        /// <summary>
        /// 广告应用安装文件大小
        /// </summary>
        public string SFSize { get; }

        /// <summary>
        /// 广告应用图标
        /// </summary>
        public string SLogoIcon { get; }

        /// <summary>
        /// 广告应用下载地址
        /// </summary>
        public string SDownload { get; }

        /// <summary>
        /// 广告应用下载包名
        /// </summary>
        public string SDownloadFile { get; }

        /// <summary>
        /// 广告应用下载次数
        /// </summary>
        public string SDownloadCount { get; }

        /// <summary>
        /// 广告应用更新日志
        /// </summary>
        public string SUpdateLog { get; }

        /// <summary>
        /// 广告应用上架时间
        /// </summary>
        public string SShelvTime { get; }

        /// <summary>
        /// 广告应用信息，评分
        /// </summary>
        public string SScore { get; }

        /// <summary>
        /// 广告应用分类
        /// </summary>
        public string SClass { get; }

        /// <summary>
        /// 用户数据
        /// </summary>
        public object Tag { get; set; }
    }
}
