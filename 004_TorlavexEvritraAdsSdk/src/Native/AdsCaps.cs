using System;
using System.Runtime.InteropServices;

namespace Torlavex.EvritraAdsSdk.Native
{
    /// <summary>
    /// 广告返回信息中自动触发信息项原型（具体广告信息对应，此部分信息已经作为图片广告返回数据集合中的一部分）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 8)]
    public struct AdsCaps
    {
        /// <summary>
        /// 自动触发信息
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public IntPtr[] strSCapsArray;

        /// <summary>
        /// 数量
        /// </summary>
        public UIntPtr count;
    }
}
