/*
 * Checks that ProductDownloadHelper.DownLoadMsg keeps only the downloaded products whose
 * DataServicesPlatform list names the current channel. The helper is created without running its
 * constructor. Its public OssConfigPath field is then pointed at a local listener serving three
 * products. The channel is set to Q360 for the call and restored to Official in finally.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using TorlaVex.AccountPay.Hepler;
using TorlaVex.Config;
using Torlavex.Models.App;
using Xunit;

namespace GamesGraphicsMedia.Tests.AccountPay
{
    public class ProductDownloadHelperTests
    {
        /// <summary>
        /// Only a and c list Q360, while b lists just Q360Dsp. A result of a and c shows that the
        /// channel must equal an entry, not merely begin one. b and c have no Name, VIPType or
        /// IsRecommand, so the parse has to accept missing fields.
        /// </summary>
        private const string Products = @"[
            {""StoreID"":""a"",""Name"":""month"",""DataServicesPlatform"":[""Official"",""Q360""],""Price"":30,""VIPType"":1,""IsRecommand"":true},
            {""StoreID"":""b"",""DataServicesPlatform"":[""Q360Dsp""],""Price"":40},
            {""StoreID"":""c"",""DataServicesPlatform"":[""Q360""],""Price"":50}]";

        [Fact]
        public void DownLoadMsg_KeepsTheProductsOfTheCurrentChannel()
        {
            using (var server = new LocalHttpServer(path => path == "/products.json" ? Encoding.UTF8.GetBytes(Products) : null))
            {
                // The constructor downloads from the fixed address; the same download is pointed at the local listener.
                var helper = (ProductDownloadHelper)FormatterServices.GetUninitializedObject(typeof(ProductDownloadHelper));
                typeof(ProductDownloadHelper).GetField(nameof(ProductDownloadHelper.OssConfigPath)).SetValue(helper, server.Url + "products.json");
                AccountConfig.PackageChanne = PublishPlatform.Q360;
                try
                {
                    helper.DownLoadMsg();
                }
                finally
                {
                    AccountConfig.PackageChanne = PublishPlatform.Official;
                }

                // Matches keep their order from the JSON, and a's Price and IsRecommand pass
                // through unchanged.
                Assert.Equal(new[] { "a", "c" }, helper.ProductsList.Select(p => p.StoreID));
                Assert.Equal(30, helper.ProductsList[0].Price);
                Assert.True(helper.ProductsList[0].IsRecommand);
            }
        }
    }
}
