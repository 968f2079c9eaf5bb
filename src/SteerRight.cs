/*
 * Mirror of left steering. It drives steer toward -360 at 600 per second under the button or D
 * key, and returns only negative steer to 0 at 1200 per second.
 */
using UnityEngine;

public class SteerRight : MonoBehaviour {

	private bool buttonBeingPressed;
	
	void OnPress(bool isPressed){
		buttonBeingPressed = isPressed;
	}
	
	void Update () {
		if(buttonBeingPressed || Input.GetKey("d")){
			Singleton<GameManager>.Instance.steer = Mathf.MoveTowards(Singleton<GameManager>.Instance.steer,-360,Time.deltaTime*600f);
		}else if(Singleton<GameManager>.Instance.steer<0){
			Singleton<GameManager>.Instance.steer = Mathf.MoveTowards(Singleton<GameManager>.Instance.steer,0,Time.deltaTime*1200f);
		}
	}
}
