/*
 * Toggles the game manager's currentGear between 0, shown by the forward sprite, and 1, shown by
 * the reverse sprite.
 */
using UnityEngine;

public class ButtonShiftBox : MonoBehaviour {

	public UISprite forward;
	public UISprite reverse;
	
	// Use this for initialization
	void Start () {
		// A gear other than 0 or 1 leaves both sprites as they are in the scene.
		if(Singleton<GameManager>.Instance.currentGear == 1){
			forward.gameObject.SetActiveRecursively(false);
			reverse.gameObject.SetActiveRecursively(true);
		}else if(Singleton<GameManager>.Instance.currentGear == 0){
			forward.gameObject.SetActiveRecursively(true);
			reverse.gameObject.SetActiveRecursively(false);
		}
	}
	
	void OnPress(bool isPressed){
		// Acting only on release gives one toggle per tap, not one on press and another on
		// release.
		if(!isPressed){
			if(Singleton<GameManager>.Instance.currentGear == 0){
				Singleton<GameManager>.Instance.currentGear = 1;
				forward.gameObject.SetActiveRecursively(false);
				reverse.gameObject.SetActiveRecursively(true);
			} else if(Singleton<GameManager>.Instance.currentGear == 1){
				Singleton<GameManager>.Instance.currentGear = 0;
				forward.gameObject.SetActiveRecursively(true);
				reverse.gameObject.SetActiveRecursively(false);
			}
		}
	}
}
