/*
 * Maps the build's sales channel, and for some channels the VIPPrice_251021 A/B group, to the
 * product ID lists used by each purchase window: the main VIP page, the retention offer, the
 * uninstall offer and the two close offers. Every method reads AccountConfig.PackageChanne afresh
 * and returns a new array, so a caller can change its copy without affecting later calls. Channels
 * that have no case fall back to a fixed default list.
 */
using Torlavex.AppBase;
using Torlavex.Models.App;
using TorlaVex.Config;

namespace TorlaVex.AccountPay
{
    public class GoodsIDHelper
    {
        /// <summary>
        /// Returns three product IDs per channel. For Sogou, Q360Dsp, Q360 and Evritra, users in
        /// group B of VIPPrice_251021 get a second set.
        /// </summary>
        public static string[] GetGoodsID()
        {
            switch (AccountConfig.PackageChanne)
            {
                case PublishPlatform.XiaoMi:
                    return new[] { "01026", "01027", "01029" };
                case PublishPlatform.Sogou:
                    // The A/B group is queried on every call, so a change of group is reflected
                    // the next time the IDs are fetched.
                    if (PayHelper.Instance.VIPPrice_251021)
                    {
                        return new string[] { "03023", "03025", "03027" };
                    }
                    else
                    {
                        return new[] { "01022", "01024", "01025" };
                    }
                // Mac and Official share the same product set.
                case PublishPlatform.Mac:
                case PublishPlatform.Official:
                    return new[] { "01030", "01032", "01033" };
                case PublishPlatform.Q360Dsp:
                    if (PayHelper.Instance.VIPPrice_251021)
                    {
                        return new string[] { "03024", "03026", "03028" };
                    }
                    else
                    {
                        return new[] { "01017", "01019", "01020" };
                    }
                case PublishPlatform.Q360:
                    if (PayHelper.Instance.VIPPrice_251021)
                    {
                        return new string[] { "02985", "02986", "02987" };
                    }
                    else
                    {
                        return new[] { "0780", "0781", "0782" };
                    }
                case PublishPlatform.Evritra:
                    if (PayHelper.Instance.VIPPrice_251021)
                    {
                        return new string[] { "02979", "02980", "02981" };
                    }
                    else
                    {
                        return new[] { "02502", "02501", "02499" };
                    }
                case PublishPlatform.Microsoft:
                    // Microsoft uses IDs in a different format from the numeric codes used by the
                    // other channels.
                    return new[] { "9PJXT1675T3K", "9NZ2HK1D11CW", "9P16K0BZW08M" };

                // The fallback equals the Q360 set for users outside group B.
                default:
                    return new[] { "0780", "0781", "0782" };
            }
        }

        /// <summary>
        /// Returns one ID per channel, with the same channel and A/B split as GetGoodsID. Microsoft
        /// has no case here, so it falls to the default "0783".
        /// </summary>
        public static string[] GetRetentionGoodsID()
        {
            switch (AccountConfig.PackageChanne)
            {
                case PublishPlatform.XiaoMi:
                    return new[] { "01028" };
                case PublishPlatform.Sogou:
                    if (PayHelper.Instance.VIPPrice_251021)
                    {
                        return new string[] { "03029" };
                    }
                    else
                    {
                        return new[] { "01023" };
                    }
                case PublishPlatform.Mac:
                case PublishPlatform.Official:
                    return new[] { "01031" };
                case PublishPlatform.Q360Dsp:
                    if (PayHelper.Instance.VIPPrice_251021)
                    {
                        return new string[] { "03030" };
                    }
                    else
                    {
                        return new[] { "01018" };
                    }
                case PublishPlatform.Q360:
                    if (PayHelper.Instance.VIPPrice_251021)
                    {
                        return new string[] { "02988" };
                    }
                    else
                    {
                        return new[] { "0783" };
                    }
                case PublishPlatform.Evritra:
                    if (PayHelper.Instance.VIPPrice_251021)
                    {
                        return new string[] { "02982" };
                    }
                    else
                    {
                        return new[] { "02500" };
                    }
                default:
                    return new[] { "0783" };
            }
        }

        /// <summary>
        /// No A/B split here. Any channel that is not listed, including XiaoMi, Official and
        /// Microsoft, gets Evritra's "02984".
        /// </summary>
        public static string[] GetUninstallGoodsID()
        {
            switch (AccountConfig.PackageChanne)
            {
                case PublishPlatform.Q360:
                    return new[] { "02990" };
                case PublishPlatform.Q360Dsp:
                    return new[] { "03034" };
                case PublishPlatform.Sogou:
                    return new[] { "03033" };
                case PublishPlatform.Evritra:
                    return new[] { "02984" };
            }
            return new[] { "02984" };
        }

        /// <summary>
        /// Mixes new IDs with IDs from the group-B lists above. For example, Q360's "02988" is its
        /// group-B retention ID and "02985" is its group-B main-page first ID.
        /// </summary>
        public static string[] GetCloseMainWindowGoodsID()
        {
            switch (AccountConfig.PackageChanne)
            {
                case PublishPlatform.Q360:
                    return new[] { "02989", "02988", "02985" };
                case PublishPlatform.Q360Dsp:
                    return new[] { "03024", "03030", "03032" };
                case PublishPlatform.Sogou:
                    return new[] { "03023", "03029", "03031" };
                case PublishPlatform.Evritra:
                    return new[] { "02983", "02982", "02979" };
            }
            return new[] { "02989", "02988", "02985" };
        }

        /// <summary>
        /// Each list is the first and third entry of the same channel's GetCloseMainWindowGoodsID
        /// list. For example, Sogou's {"03023","03031"} drops the middle "03029".
        /// </summary>
        public static string[] GetCloseAppGoodsID()
        {
            switch (AccountConfig.PackageChanne)
            {
                case PublishPlatform.Q360:
                    return new[] { "02989", "02985" };
                case PublishPlatform.Q360Dsp:
                    return new[] { "03024", "03032" };
                case PublishPlatform.Sogou:
                    return new[] { "03023", "03031" };
                case PublishPlatform.Evritra:
                    return new[] { "02983", "02979" };
            }
            return new[] { "02989", "02985" };
        }

    }
}
