/*
 * While the button or A key is held, moves the shared steer value toward 360 at 600 per second. On
 * release, it returns positive steer to 0 twice as fast and leaves negative values to SteerRight.
 */
using UnityEngine;

public class SteerLeft : MonoBehaviour {

	private bool buttonBeingPressed;
	
	void OnPress(bool isPressed){
		buttonBeingPressed = isPressed;
	}
	
	void Update () {
		if(buttonBeingPressed || Input.GetKey("a")){
			Singleton<GameManager>.Instance.steer = Mathf.MoveTowards(Singleton<GameManager>.Instance.steer,360,Time.deltaTime*600f);
		}else if(Singleton<GameManager>.Instance.steer>0){
			Singleton<GameManager>.Instance.steer = Mathf.MoveTowards(Singleton<GameManager>.Instance.steer,0,Time.deltaTime*1200f);
		}
	}
}
