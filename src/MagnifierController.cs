using UnityEngine;
using GoogleMobileAds.Api;       //add for ads
using UnityEngine.Advertisements;//use for unity ads
using UnityEngine.UI;

public class MagnifierController : MonoBehaviour {

	public Text[] magTexts;
    public GameObject magPanel;
    public GamePlayController gamePlaycontroller;

	void Start () {
		int _mag = PlayerPrefs.GetInt("magnifier");
		for (int i = 0; i < magTexts.Length; i++) {
			magTexts[i].text = _mag.ToString();
		}
	}

	#if (UNITY_EDITOR || UNITY_WEBPLAYER || UNITY_WINDOWS || UNITY_IOS || UNITY_ANDROID) 
    public void ShowRewardedVideo()
    {
        int _mag = PlayerPrefs.GetInt("magnifier");
        if (_mag < 100)
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);
            }
            else if (Advertisement.IsReady("video"))
            {
                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("video", options);
            }
        }
		
    }

    void RewardedMag(){
        int _mag = PlayerPrefs.GetInt("magnifier");
        _mag++;
		PlayerPrefs.SetInt("magnifier",_mag);
		PlayerPrefs.Save();
		for (int i = 0; i < magTexts.Length; i++) {
			magTexts[i].text = string.Empty + _mag;
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                RewardedMag();
                Debug.Log("Video completed - Offer a reward to the player");
                break;
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped - Do NOT reward the player");

                break;
            case ShowResult.Failed:
                Debug.LogError("Video failed to show");
                break;
        }
    }
    #endif

    public void ShowMagnifierAds(){
        magPanel.SetActive(true);
    }
    public void HideMagnifierAds()
    {
        magPanel.SetActive(false);
    }

    public void UseMag() {
        int _mag = PlayerPrefs.GetInt("magnifier");
        if (_mag > 0 && gamePlaycontroller.Playing) {
            _mag--;
            PlayerPrefs.SetInt("magnifier", _mag);
            PlayerPrefs.Save();
            for (int i = 0; i < magTexts.Length; i++)
            {
                magTexts[i].text = string.Empty + _mag;
            }
            gamePlaycontroller.FindRightPiece();
        }
        else
        {
            ShowMagnifierAds();
        }
    }
}
