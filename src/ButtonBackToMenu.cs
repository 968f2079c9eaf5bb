/*
 * Stops any looping sound before the game manager returns to the menu.
 */
using UnityEngine;

public class ButtonBackToMenu : MonoBehaviour {
	
	void OnClick(){
		SoundManager.Instance.StopLoopedSound();
		Singleton<GameManager>.Instance.BackToMenu();
	}
		
}
