using System;
using System.Runtime.InteropServices;

namespace Torlavex.EvritraAdsSdk.Native
{
    /// <summary>
    /// 广告数据
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 8)]
    public struct AdsData
    {
        /// <summary>
        /// 展示图链接地址
        /// </summary>
        public IntPtr strImage;

        /// <summary>
        /// 广告logo
        /// </summary>
        public IntPtr strAdLogo;

        /// <summary>
        /// 广告样式名
        /// </summary>
        public IntPtr strAdStyle;

        /// <summary>
        /// 广告标题
        /// </summary>
        public IntPtr strAdTitle;

        /// <summary>
        /// 广告文案
        /// </summary>
        public IntPtr strAdDescri;

        /// <summary>
        /// 广告应用ID
        /// </summary>
        public IntPtr strSID;

        /// <summary>
        /// 广告应用名称
        /// </summary>
        public IntPtr strSName;

        /// <summary>
        /// 广告应用版本
        /// </summary>
        public IntPtr strSVersion;

        /// <summary>
        /// 广告应用安装文件大小
        /// </summary>
        public IntPtr strSFSize;

        /// <summary>
        /// 广告应用图标
        /// </summary>
        public IntPtr strSLogoIcon;

        /// <summary>
        /// 广告应用下载地址
        /// </summary>
        public IntPtr strSDownload;

        /// <summary>
        /// 广告应用下载包名
        /// </summary>
        public IntPtr strSDownloadFile;

        /// <summary>
        /// 广告应用下载次数
        /// </summary>
        public IntPtr strSDownloadCount;

        /// <summary>
        /// 广告应用更新日志
        /// </summary>
        public IntPtr strSUpdateLog;

        /// <summary>
        /// 广告应用上架时间
        /// </summary>
        public IntPtr strSShelvTime;

        /// <summary>
        /// 广告应用信息，评分
        /// </summary>
        public IntPtr strSScore;

        /// <summary>
        /// 广告应用分类
        /// </summary>
        public IntPtr strSClass;

        /// <summary>
        /// 自动触发内容、只有ADS_AD_IMG_TYPE_INFORTEM样式才存在下载完成自动触发信息，且数量和内容不固定（1-10）广告返回信息中自动触发信息项原型
        /// </summary>
        public AdsCaps adsCaps;
    }
}
