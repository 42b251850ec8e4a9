// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api) beside src/GoogleMobileAds: no
// ad network here. Loading succeeds at once; loading, showing and hiding print what they do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class AdRequest
    {
        internal Dictionary<string, string> extras = new Dictionary<string, string>();

        public override string ToString() {
            return string.Concat(extras.Select(e => ", " + e.Key + "=" + e.Value));
        }

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            public Builder AddExtra(string key, string value) {
                request.extras[key] = value;
                return this;
            }

            public AdRequest Build() {
                return request;
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class BannerView
    {
        public static bool onScreen;   // not an API: whether a banner shows, for the host's screen

        /// <summary>
        /// The unit ID, size and position are ignored; the real BannerView creates a banner of that
        /// size at that position, and nothing here places it.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
        }

        public void LoadAd(AdRequest request) {
            Console.WriteLine("ads: banner loaded" + request);
            onScreen = true;
        }

        public void Show() {
            Console.WriteLine("ads: banner shown");
            onScreen = true;
        }

        public void Hide() {
            Console.WriteLine("ads: banner hidden");
            onScreen = false;
        }
    }

    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId) {
        }

        public void LoadAd(AdRequest request) {
            Console.WriteLine("ads: interstitial loaded" + request);
            loaded = true;
        }

        public bool IsLoaded() {
            return loaded;
        }

        public void Show() {
            Console.WriteLine("ads: interstitial shown");
        }

        public void Destroy() {
            Console.WriteLine("ads: interstitial destroyed");
            loaded = false;
        }
    }
}
