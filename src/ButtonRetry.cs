/*
 * On click, reloads the level at currentLevelIndex through the game manager.
 */
using UnityEngine;

public class ButtonRetry : MonoBehaviour {

	void OnClick(){
		Singleton<GameManager>.Instance.LoadLevel(Singleton<GameManager>.Instance.currentLevelIndex);
	}
}
