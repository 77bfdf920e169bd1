/*
 * Converts native pointers from ad records into managed strings: single UTF-16 fields, and one
 * ad's group of ten entries from the caps pointer table.
 */
using Torlavex.EvritraAdsSdk.Native;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Torlavex.EvritraAdsSdk
{
    /// <summary>
    /// SDK工具类
    /// </summary>
    internal class EvritraSdkUtils
    {
        /// <summary>
        /// 从IntPtr获取字符串
        /// </summary>
        internal static string GetString(IntPtr intPtr)
        {
            // A zero pointer maps to null rather than to an empty string.
            if (intPtr == IntPtr.Zero)
                return null;
            else
                return Marshal.PtrToStringUni(intPtr);
        }

        /// <summary>
        /// 从AdsCaps结构获取字符串集合
        /// </summary>
        internal static string[] GetStringArray(AdsCaps adsCaps, int index)
        {
            List<string> caps = new List<string>();
            IntPtr relPtr = IntPtr.Zero;
            // Each ad owns ten consecutive slots of the 100-entry table, so index 2 reads slots 20
            // through 29.
            int pos = index * 10;
            int end = pos + 10;
            for (int i = pos; i < end; i++)
            {
                IntPtr capPtr = adsCaps.strSCapsArray[i];
                if (capPtr == IntPtr.Zero)
                    continue;
                try
                {
                    // A pointer is read if it is the first non-zero one or lies within 65535 bytes
                    // of the last one read; a farther pointer or an exception ends the scan, while
                    // zero slots are skipped.
                    if (relPtr == IntPtr.Zero || Math.Abs(capPtr.ToInt64() - relPtr.ToInt64()) < 65535)
                    {
                        relPtr = capPtr;
                        string cap = Marshal.PtrToStringUni(capPtr);
                        caps.Add(cap);
                    }
                    else
                        break;
                }
                catch
                {
                    break;
                }
            }
            return caps.ToArray();
        }
    }
}
