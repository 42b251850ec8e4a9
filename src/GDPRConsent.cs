using UnityEngine;

/// <summary>
/// Consent panel shown on the first start; typeofads is 0 for personalised ads, 1 for
/// non-personalised, saved under "typeofads".
/// </summary>
public class GDPRConsent : MonoBehaviour {

	public static int typeofads;//type of ads

	public void SetConsent(int _type){//click yes (0) or no (1)
		typeofads = _type;
		PlayerPrefs.SetInt("typeofads", _type);
		PlayerPrefs.Save();
		gameObject.SetActive(false);//hide panel
	}
}
