/*
 * Puzzle piece that remembers its slot position and, when touched during play, claims the single
 * drag if allowTouch is free.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pieces : MonoBehaviour {

    private Vector3 currentPos;//current position
    [HideInInspector]
    public GamePlayController gamePlayController;//get script game controller
       
    public Vector3 GetCurrentPos() {
        return currentPos;
    }

    public void SetCurrentPos(Vector3 newPos) {
        currentPos = newPos;
    }

	public void _Touch(){//for mobile
		if (gamePlayController.Playing) {
			if (gamePlayController.allowTouch)
            {
                // Sets the static dragged piece; clearing allowTouch blocks other grabs until the
                // controller's release tween restores it.
                GamePlayController.obj = gameObject;
                transform.SetParent(gamePlayController.allLevels.transform.parent);
                gamePlayController.allowTouch = false;
            }
		}
	}
}
