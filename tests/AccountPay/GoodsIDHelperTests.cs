/*
 * Checks which goods IDs the pay helpers choose for each publish channel. For VIP and retention
 * goods, the choice also depends on the user's group in the VIPPrice_251021 price experiment. The
 * channel lives in the static AccountConfig.PackageChanne, and the group is a registry value read
 * through the A/B library. Each test sets what it needs and, in finally, restores the Official
 * channel and removes the stored group. The IDs are compared as one comma-joined string, so their
 * order matters as well as their values.
 */
using Microsoft.Win32;
using System.Reflection;
using TorlaVex.AbExperiment;
using TorlaVex.AccountPay;
using TorlaVex.Config;
using Torlavex.Models.App;
using Xunit;

namespace GamesGraphicsMedia.Tests.AccountPay
{
    public class GoodsIDHelperTests
    {
        private const string RegPath = @"HKEY_CURRENT_USER\Software\TorlaVex\AudioClips\ABTest";

        /// <summary>
        /// Puts the user in a group of the price experiment (kept in the registry by the A/B library);
        /// the experiment config is fetched from a local listener that has none.
        /// </summary>
        private static void SetPriceGroup(string group)
        {
            // Storing the group directly means the experiment isn't drawn; the listener answers
            // every path with null, so it supplies no config.
            Registry.SetValue(RegPath, "VIPPrice_251021", group);
            using (var server = new LocalHttpServer(path => null))
            {
                typeof(ABTestHelpers).GetField("urlPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, server.Url + "ab.json");
                // Reading the flag while the listener is still up keeps any config fetch it
                // triggers on the local address. The flag must be true only for group B, so the
                // goods lookups that follow see the intended group.
                Assert.Equal(group == "B", PayHelper.Instance.VIPPrice_251021);
            }
        }

        private static void AssertGoods(string expected, string[] ids)
        {
            // Joining with commas turns both the order and the values of the IDs into one
            // comparison.
            Assert.Equal(expected, string.Join(",", ids));
        }

        /// <summary>
        /// Group B changes the VIP and retention IDs on most channels. Microsoft gets store product
        /// IDs for VIP goods but 0783 for retention, the same as Q360 in group A. Vivo in group B
        /// gets exactly the Q360 group A IDs.
        /// </summary>
        [Theory]
        [InlineData(PublishPlatform.XiaoMi, "B", "01026,01027,01029", "01028")]
        [InlineData(PublishPlatform.Sogou, "A", "01022,01024,01025", "01023")]
        [InlineData(PublishPlatform.Sogou, "B", "03023,03025,03027", "03029")]
        [InlineData(PublishPlatform.Official, "A", "01030,01032,01033", "01031")]
        [InlineData(PublishPlatform.Q360Dsp, "A", "01017,01019,01020", "01018")]
        [InlineData(PublishPlatform.Q360Dsp, "B", "03024,03026,03028", "03030")]
        [InlineData(PublishPlatform.Q360, "A", "0780,0781,0782", "0783")]
        [InlineData(PublishPlatform.Q360, "B", "02985,02986,02987", "02988")]
        [InlineData(PublishPlatform.Evritra, "A", "02502,02501,02499", "02500")]
        [InlineData(PublishPlatform.Evritra, "B", "02979,02980,02981", "02982")]
        [InlineData(PublishPlatform.Microsoft, "B", "9PJXT1675T3K,9NZ2HK1D11CW,9P16K0BZW08M", "0783")]
        [InlineData(PublishPlatform.Vivo, "B", "0780,0781,0782", "0783")]
        public void VipAndRetentionGoodsFollowTheChannelAndThePriceGroup(PublishPlatform channel, string group, string goods, string retention)
        {
            AccountConfig.PackageChanne = channel;
            try
            {
                SetPriceGroup(group);
                AssertGoods(goods, GoodsIDHelper.GetGoodsID());
                AssertGoods(retention, GoodsIDHelper.GetRetentionGoodsID());
            }
            finally
            {
                AccountConfig.PackageChanne = PublishPlatform.Official;
                Registry.CurrentUser.CreateSubKey(@"Software\TorlaVex\AudioClips\ABTest").DeleteValue("VIPPrice_251021", false);
            }
        }

        /// <summary>
        /// No price group is set for these offers. In every row the close-app list is the
        /// close-main list without its middle ID, and Official shares Q360's close offers but
        /// Evritra's uninstall ID.
        /// </summary>
        [Theory]
        [InlineData(PublishPlatform.Q360, "02990", "02989,02988,02985", "02989,02985")]
        [InlineData(PublishPlatform.Q360Dsp, "03034", "03024,03030,03032", "03024,03032")]
        [InlineData(PublishPlatform.Sogou, "03033", "03023,03029,03031", "03023,03031")]
        [InlineData(PublishPlatform.Evritra, "02984", "02983,02982,02979", "02983,02979")]
        [InlineData(PublishPlatform.Official, "02984", "02989,02988,02985", "02989,02985")]
        public void UninstallAndCloseOffersFollowTheChannel(PublishPlatform channel, string uninstall, string closeMain, string closeApp)
        {
            AccountConfig.PackageChanne = channel;
            try
            {
                AssertGoods(uninstall, GoodsIDHelper.GetUninstallGoodsID());
                AssertGoods(closeMain, GoodsIDHelper.GetCloseMainWindowGoodsID());
                AssertGoods(closeApp, GoodsIDHelper.GetCloseAppGoodsID());
            }
            finally
            {
                AccountConfig.PackageChanne = PublishPlatform.Official;
            }
        }
    }
}
