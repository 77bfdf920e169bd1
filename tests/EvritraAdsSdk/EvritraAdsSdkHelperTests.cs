/*
 * Records every event the ad helper raises as a short string in _events, so each test can compare
 * the exact sequence. The constructor initialises the helper and subscribes eight handlers. The
 * helper's events are static, so Dispose unsubscribes them; otherwise handlers of an earlier test
 * instance would keep writing to their old lists.
 */
using System;
using System.Collections.Generic;
using Torlavex.EvritraAdsSdk;
using Torlavex.EvritraAdsSdk.Models;
using Xunit;

namespace GamesGraphicsMedia.Tests.EvritraAdsSdk
{
    /// <summary>
    /// EvritraAdsSdkHelper over the native SDK stand-in (stubs/EvritraAdsSdk). The helper is static,
    /// so every test runs in this one class, one after another, and starts with Init.
    /// </summary>
    public class EvritraAdsSdkHelperTests : IDisposable
    {
        private readonly List<string> _events = new List<string>();

        public EvritraAdsSdkHelperTests()
        {
            // DefaultPosId banner is the position GetAds falls back to when a request gives none,
            // as the second GetAds call below shows.
            Assert.True(EvritraAdsSdkHelper.Init(new EvritraAdsSdkConfig { AppId = "app", Token = "token", DefaultPosId = "banner" }));
            EvritraAdsSdkHelper.AdExposure += OnExposure;
            EvritraAdsSdkHelper.AdClick += OnClick;
            EvritraAdsSdkHelper.AdDownloading += OnDownloading;
            EvritraAdsSdkHelper.AdDownloadingStateChanged += OnDownloadingState;
            EvritraAdsSdkHelper.AdDownloaded += OnDownloaded;
            EvritraAdsSdkHelper.AdInstalling += OnInstalling;
            EvritraAdsSdkHelper.AdInstalled += OnInstalled;
            EvritraAdsSdkHelper.AdEventTips += OnEventTips;
        }

        public void Dispose()
        {
            EvritraAdsSdkHelper.AdExposure -= OnExposure;
            EvritraAdsSdkHelper.AdClick -= OnClick;
            EvritraAdsSdkHelper.AdDownloading -= OnDownloading;
            EvritraAdsSdkHelper.AdDownloadingStateChanged -= OnDownloadingState;
            EvritraAdsSdkHelper.AdDownloaded -= OnDownloaded;
            EvritraAdsSdkHelper.AdInstalling -= OnInstalling;
            EvritraAdsSdkHelper.AdInstalled -= OnInstalled;
            EvritraAdsSdkHelper.AdEventTips -= OnEventTips;
        }

        private void OnExposure(EvritraAdsData ad) => _events.Add("exposure " + ad.AdTitle);
        private void OnClick(EvritraAdsData ad) => _events.Add("click " + ad.Index);
        private void OnDownloading(EvritraAdsData ad) => _events.Add("downloading " + ad.Index);
        private void OnDownloadingState(EvritraAdsData ad, double progress) => _events.Add("progress " + ad.Index + " " + progress);
        private void OnDownloaded(EvritraAdsData ad) => _events.Add("downloaded " + ad.Index);
        private void OnInstalling(EvritraAdsData ad) => _events.Add("installing " + ad.Index);
        private void OnInstalled(EvritraAdsData ad) => _events.Add("installed " + ad.Index);
        private void OnEventTips(string data) => _events.Add(data);

        [Fact]
        public void Init_SucceedsAndASecondInitReturnsAtOnce()
        {
            Assert.True(EvritraAdsSdkHelper.IsInit);
            Assert.Equal(0, EvritraAdsSdkHelper.LastResultCode);
            // the stand-in refuses an empty app id: true here means the SDK was not asked again
            Assert.True(EvritraAdsSdkHelper.Init(new EvritraAdsSdkConfig { AppId = "" }));
        }

        [Fact]
        public void GetAds_ClampsTheCountAndFillsCurrentAdsWithTheSdkStrings()
        {
            var many = new EvritraAdParams { PosId = "横幅", Count = 25 };
            EvritraAdsData[] ads = EvritraAdsSdkHelper.GetAds(many);

            // GetAds writes the clamped count back into the params: 25 becomes 10, and the later
            // -3 becomes 1.
            Assert.Equal(10, many.Count);
            Assert.Equal(ads, EvritraAdsSdkHelper.CurrentAds);
            Assert.Equal(3, ads[3].Index);
            Assert.Equal("横幅", ads[3].PosId);
            // The expected strings combine the field, the app id, the position id and the ad
            // index. They also check that the non-ASCII position id comes back unchanged.
            Assert.Equal("title:app/横幅/3", ads[3].AdTitle);
            Assert.Equal("sclass:app/横幅/9", ads[9].SClass);
            Assert.Equal(new[] { "cap0:app/横幅/9", "cap1:app/横幅/9" }, ads[9].AdsCaps);

            ads = EvritraAdsSdkHelper.GetAds(new EvritraAdParams { Count = -3 });
            Assert.Equal("image:app/banner/0", Assert.Single(ads).AdImage);
        }

        [Fact]
        public void LoadedNotice_RaisesAdExposureForThatAd()
        {
            EvritraAdsSdkHelper.GetAds(new EvritraAdParams { Count = 2 });
            // LoadedNotice finds the ad by position and index among CurrentAds and raises
            // AdExposure with that ad's title.
            EvritraAdsSdkHelper.LoadedNotice(new EvritraAdControl { PosId = "banner", Index = 1 });

            Assert.Equal(new[] { "exposure title:app/banner/1" }, _events);
        }

        [Fact]
        public void IndexOutOfRange_RaisesNothing()
        {
            EvritraAdsSdkHelper.GetAds(new EvritraAdParams { Count = 2 });
            // Index 2 is one past the last of two ads and -1 is below zero; neither may raise an
            // event.
            EvritraAdsSdkHelper.LoadedNotice(new EvritraAdControl { PosId = "banner", Index = 2 });
            EvritraAdsSdkHelper.BindAddToView(new EvritraAdControl { PosId = "banner", Index = -1 });

            Assert.Empty(_events);
        }

        [Fact]
        public void DownloadCalls_FollowTheDownloadAndReturnItsResultCodes()
        {
            EvritraAdsSdkHelper.GetAds(new EvritraAdParams { Count = 2 });
            EvritraAdsSdkHelper.BindAddToView(new EvritraAdControl { PosId = "banner", Index = 1 });
            // Binding a view starts the click and download sequence: click, downloading, then
            // progress at 0.
            Assert.Equal(new[] { "click 1", "downloading 1", "progress 1 0" }, _events);

            // Resume before any pause fails with a non-zero LastResultCode. A first pause
            // succeeds, and a second one fails while the download is already paused.
            Assert.False(EvritraAdsSdkHelper.DownloadResume());
            Assert.NotEqual(0, EvritraAdsSdkHelper.LastResultCode);
            Assert.True(EvritraAdsSdkHelper.DownloadPause());
            Assert.Equal(0, EvritraAdsSdkHelper.LastResultCode);
            Assert.False(EvritraAdsSdkHelper.DownloadPause());
            _events.Clear();
            Assert.True(EvritraAdsSdkHelper.DownloadResume());
            // Resuming runs the download to its end: progress 100, downloaded, installing,
            // installed. After that, Cancel has nothing to stop and returns false.
            Assert.Equal(new[] { "progress 1 100", "downloaded 1", "installing 1", "installed 1" }, _events);
            Assert.False(EvritraAdsSdkHelper.DownloadCancel());

            // Binding ad 0 starts a new download that Cancel can stop. The cancel is reported as
            // text through AdEventTips.
            EvritraAdsSdkHelper.BindAddToView(new EvritraAdControl { PosId = "banner", Index = 0 });
            _events.Clear();
            Assert.True(EvritraAdsSdkHelper.DownloadCancel());
            Assert.Equal(new[] { "download canceled 0" }, _events);
        }

        [Fact]
        public void Uninit_DropsTheCallbacksAndLetsInitReachTheSdkAgain()
        {
            EvritraAdsSdkHelper.GetAds(new EvritraAdParams { Count = 1 });
            // After Uninit, a LoadedNotice raises nothing even though this test's handlers are
            // still subscribed.
            EvritraAdsSdkHelper.Uninit();
            Assert.False(EvritraAdsSdkHelper.IsInit);

            EvritraAdsSdkHelper.LoadedNotice(new EvritraAdControl { PosId = "banner", Index = 0 });
            Assert.Empty(_events);
            // Unlike the second Init in the first test, this call reaches the SDK again. The SDK
            // rejects the empty app id and leaves a non-zero result code, and a later Init with a
            // valid id succeeds.
            Assert.False(EvritraAdsSdkHelper.Init(new EvritraAdsSdkConfig { AppId = "" }));
            Assert.NotEqual(0, EvritraAdsSdkHelper.LastResultCode);
            Assert.True(EvritraAdsSdkHelper.Init(new EvritraAdsSdkConfig { AppId = "app", DefaultPosId = "banner" }));
        }
    }
}
