using UnityEngine;
using GoogleMobileAds.Api;

public class WinEvent : MonoBehaviour {

	public AdmobControl admobControl;
	/// <summary>
	/// Only shows the interstitial; the win state is set in GamePlayController.
	/// </summary>
	public void Win(){//when win
		admobControl.ShowInads();//show ads interstitial
	}
}
