using Torlavex.EvritraAdsSdk.Models;
using System;
using System.Runtime.InteropServices;

namespace Torlavex.EvritraAdsSdk.Native
{
    /// <summary>
    /// 广告控制
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 8)]
    public struct AdControl
    {
        /// <summary>
        /// 广告位标志Id
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string wPosId;

        /// <summary>
        /// 广告位索引
        /// </summary>
        public int index;

        /// <summary>
        /// 广告类型
        /// </summary>
        public AdsInteractTypes adType;

        /// <summary>
        /// 句柄
        /// </summary>
        public IntPtr handle;

        /// <summary>
        /// 混合属性，true：图文信息流广告，false：网页或者原生渲染
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool bMixed;

        /// <summary>
        /// 数据
        /// </summary>
        public IntPtr data;

        /// <summary>
        /// 数据大小
        /// </summary>
        public long size;
    }
}
