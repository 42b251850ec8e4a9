using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Bottom banner and interstitial; requests are non-personalised ("npa" = 1) when the player
/// declined in GDPRConsent.
/// </summary>
public class AdmobControl : MonoBehaviour {

	public string bannerId = "ca-app-pub-3940256099942544/6300978111";		//please change for your banner id
	public string interstitialId = "ca-app-pub-3940256099942544/1033173712";	//please change for your interstitial id
	private BannerView bannerView;
	private InterstitialAd interstitial;

	AdRequest CreateRequest(){//request with the player's consent
		AdRequest.Builder builder = new AdRequest.Builder();
		// Read on each request, so a consent change applies from the next banner or interstitial
		// load.
		if (GDPRConsent.typeofads == 1) {
			builder.AddExtra("npa", "1");//non-personalised ads
		}
		return builder.Build();
	}

	public void RequestBanner(){//load banner, hidden until ShowBanner
		bannerView = new BannerView(bannerId, AdSize.Banner, AdPosition.Bottom);
		bannerView.LoadAd(CreateRequest());
		// Hidden right after the load request, so it shows only once ShowBanner is called.
		bannerView.Hide();
	}

	public void ShowBanner(){
		bannerView.Show();
	}

	public void HideBanner(){
		bannerView.Hide();
	}

	public void RequestInterstitial(){//load interstitial
		interstitial = new InterstitialAd(interstitialId);
		interstitial.LoadAd(CreateRequest());
	}

	public void ShowInads(){//show interstitial if loaded
		// interstitial is null until RequestInterstitial has run.
		if (interstitial.IsLoaded()) {
			interstitial.Show();
		}
	}

	public void InadsClean(){//destroy interstitial
		interstitial.Destroy();
	}
}
