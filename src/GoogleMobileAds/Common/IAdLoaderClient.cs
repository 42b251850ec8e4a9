/*
 * Contract for an ad loader: LoadAd takes a request, and events report a loaded custom native ad
 * or a failure.
 */
namespace GoogleMobileAds.Common
{
    using System;

    public interface IAdLoaderClient
    {
        event EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event EventHandler<GoogleMobileAds.Api.CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(GoogleMobileAds.Api.AdRequest request);
    }
}
