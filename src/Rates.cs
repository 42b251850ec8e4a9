/*
 * Star rating panel: the star animation plays only until a store visit is recorded, clicks light
 * stars up to the chosen count, and four or more stars opens the store page.
 */
using UnityEngine;

public class Rates : MonoBehaviour {

    public GameObject[] stars;
    private int numberStars;
    public GameObject tks;
    public Animator animtor;

	void OnEnable () {//start
		int _rate = PlayerPrefs.GetInt("gorate",0);
		if (_rate == 0) {
			animtor.enabled = true;
		} else {
			animtor.enabled = false;
		}
	}
	
   public void ClickStars(int number) {//after rated
        animtor.enabled = false;
        // The loop bound is fixed at five, so stars must hold at least five entries; for example,
        // number 3 shows stars 0 to 2 and hides 3 and 4.
        for (int i = 0; i < 5; i++)
        {
            if (i < number)
            {
                stars[i].SetActive(true);
            }
            else
            {
                stars[i].SetActive(false);
            }
        }
        numberStars = number;
    }

    public void GoRate(){//go to google play to rated    
        if (numberStars >=4) {
			PlayerPrefs.SetInt("gorate", 1);
			PlayerPrefs.Save();
            Application.OpenURL("market://details?id=" + Application.identifier);//please change in build setting
        }
        tks.SetActive(true);//thanks you panel
        LeanTween.delayedCall(2, () =>
        {
            tks.SetActive(false);
        });
    }
}
