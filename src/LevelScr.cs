/*
 * One level button: it keeps its level number and win state, and on click makes that level current
 * before asking the controller to start play.
 */
using UnityEngine;

public class LevelScr : MonoBehaviour {
    [HideInInspector]
    public GamePlayController gamePlayController;//get script
    [HideInInspector]
    public int levelNumber;
	public GameObject check;
    private int state;//win state

    public void ShowPlayScene() {
        GamePlayController.currentLevel = levelNumber;//assign current level

        gamePlayController.StartPlay();
    }

    public int GetState(){
        return state;
    }

    public void SetState(int number){
		state = number;
    }
}
