/*
 * Each click toggles a latch that sets accelerating to true every frame while the latch is on.
 */
using UnityEngine;

public class AutoAccelerate : MonoBehaviour {

	private bool isActive;
	
	void OnClick(){
		isActive = !isActive;
	}
	
	void Update () {
		if(isActive){
			Singleton<GameManager>.Instance.accelerating = true;
		}
	}
}
