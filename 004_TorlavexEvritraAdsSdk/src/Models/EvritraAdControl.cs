/*
 * Exposes the native AdControl struct as settable properties and hands out a copy of it for native
 * calls.
 */
using Torlavex.EvritraAdsSdk.Models;
using Torlavex.EvritraAdsSdk.Native;
using System;

namespace Torlavex.EvritraAdsSdk.Models
{
    /// <summary>
    /// 广告控制器
    /// </summary>
    public class EvritraAdControl
    {
        /// <summary>
        /// Each property reads and writes this struct's field directly; data and size have no
        /// property, so they keep their defaults of IntPtr.Zero and 0.
        /// </summary>
        private AdControl r_adControl;

        /// <summary>
        /// 广告位标志Id
        /// </summary>
        public string PosId { get => r_adControl.wPosId; set => r_adControl.wPosId = value; }

        /// <summary>
        /// 广告位索引
        /// </summary>
        public int Index { get => r_adControl.index; set => r_adControl.index = value; }

        /// <summary>
        /// 广告类型
        /// </summary>
        public AdsInteractTypes AdType { get => r_adControl.adType; set => r_adControl.adType = value; }

        /// <summary>
        /// 句柄
        /// </summary>
        public IntPtr Handle { get => r_adControl.handle; set => r_adControl.handle = value; }

        /// <summary>
        /// 混合属性，true：图文信息流广告，false：网页或者原生渲染
        /// </summary>
        public bool Mixed { get => r_adControl.bMixed;  set => r_adControl.bMixed = value; }

        /// <summary>
        /// 获取原生结构体
        /// </summary>
        public void GetAdControl(ref AdControl adControl)
        {
            // Struct assignment copies the value, so native code that works on the caller's ref
            // argument cannot change this object's fields.
            adControl = r_adControl;
        }
    }
}
