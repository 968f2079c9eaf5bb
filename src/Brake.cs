/*
 * While the button or S key is held, this sets accelerating, gear 1 and the braking flag, and
 * resets Accelerator's release timer. Otherwise it only clears braking.
 */
using UnityEngine;

public class Brake : MonoBehaviour {
	
	private bool buttonBeingPressed;
	
	void OnPress(bool isPressed){
		buttonBeingPressed = isPressed;
	}
	
	void Update () {
		if(buttonBeingPressed || Input.GetKey("s")){
			Singleton<GameManager>.Instance.accelerating = true;
			Singleton<GameManager>.Instance.currentGear = 1;
			Accelerator.accelerationTimer = 0;
			Singleton<GameManager>.Instance.breaking = true;
		}else{
			Singleton<GameManager>.Instance.breaking = false;
		}

	}
}
