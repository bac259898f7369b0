/*
 * Runs the advertising flow through an offline and then an online Session. A handler on the static
 * MoreGamers.OnBannerFailedToLoad counts each raise, and the test treats each raise as one banner
 * request. A LoadRequests counter is read as a baseline, so only differences from it are asserted.
 * Banners are handed in through DeliverBanner, their effect is checked on the Banner UITexture and
 * in a private listener field, and clicks are checked through the log lines that Do returns.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AdsTests
    {
        static void Deliver(Texture2D image, string url) { MG.Utils.Singleton<MoreGamers>.Instance.DeliverBanner(image, url); }

        [Fact]
        public void OnlineAdsAreRequestedTheBannerFilledAndClicksLinksAndScreensLogged()
        {
            int bannerRequests = 0;
            EventHandler<EventArgs> failed = (o, e) => bannerRequests++;
            MoreGamers.OnBannerFailedToLoad += failed;
            // The handler is static, so the finally block removes it even after a failed
            // assertion; otherwise it would keep counting in later tests.
            try
            {
                // Offline, nothing subscribes: a banner that arrives fills nothing; only Example asks for one.
                Session.Start();
                Deliver(new Texture2D(320, 50), "http://example.com/a");
                Assert.Null(GameObject.Find("Banner").GetComponent<UITexture>().mainTexture);
                Assert.Equal(1, bannerRequests);

                bannerRequests = 0;
                // Only differences from this baseline are asserted, so loads counted before this
                // point don't affect the result.
                int admob = AdmobAd.Instance().LoadRequests;
                var s = Session.Start(online: true);
                Assert.Contains("log: Awoken", s.Player.Screen());
                Assert.Equal(2, AdmobAd.Instance().LoadRequests - admob);
                Assert.Equal(2, bannerRequests);   // AdManager's and Example's

                var image = new Texture2D(320, 50);
                // Two banners arrive in turn, and the texture must be the second image by
                // identity, so a later delivery replaces an earlier one.
                Deliver(new Texture2D(320, 50), "http://example.com/a");
                Deliver(image, "http://example.com/b");
                Assert.Same(image, GameObject.Find("Banner").GetComponent<UITexture>().mainTexture);
                var listener = UnityEngine.Object.FindObjectOfType<MoreGamersListener>();
                // If m_adTexture is renamed, GetField returns null and this line throws instead of
                // failing the assertion.
                Assert.Same(image, typeof(MoreGamersListener).GetField("m_adTexture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listener));
                Assert.Contains("log: Analytics event: Internal Advertisement | AdShown | Screen: Level: 0 | -1", s.Do("wait 0.1"));

                string click = s.Do("click Banner");
                // The opened URL is matched against a fixed address, not against the URL passed to
                // Deliver.
                Assert.Contains("log: Application.OpenURL: http://www.arcade-hub.example/", click);
                Assert.Contains("log: Analytics event: Internal Advertisement | AdClicked | Screen: Level: 0 | Game: http://www.arcade-hub.example/", click);

                string more = s.Do("click MoreGames", "click MoreMobileGames");
                Assert.Contains("log: Application.OpenURL: https://play.google.com/store/apps/developer?id=Sample.Publisher\n" +
                    "log: Analytics event: More Games | ButtonClicked | Screen: Main | -1\n" +
                    "log: Application.OpenURL: http://www.arcade-hub.example/?utm_source=&utm_medium=unity-game&utm_campaign=C130FlightSimTraining\n" +
                    "log: Analytics event: Web mobile | ButtonClicked | Screen: Main | -1\n", more);

                // Start shows the web interstitial; its callback logs the screen and asks for the next ads.
                string ad = s.Do("click Play", "click Start");
                Assert.Contains("--- InterstitialWeb ---\nCountdown: Please wait : 5", ad);
                Assert.Contains("log: ShowAd called in Ad Manager\nlog: Analytics screen: Level: 0\n", ad);
                // Both counters go from 2 to 3, so the interstitial's callback asks for exactly
                // one more of each.
                Assert.Equal(3, AdmobAd.Instance().LoadRequests - admob);
                Assert.Equal(3, bannerRequests);
            }
            finally
            {
                MoreGamers.OnBannerFailedToLoad -= failed;
            }
        }
    }
}
