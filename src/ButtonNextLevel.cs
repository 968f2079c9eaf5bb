/*
 * Passes currentLevelIndex unchanged to LoadLevel while it is below 21; from 21 upward, it returns
 * to the menu.
 */
using UnityEngine;

public class ButtonNextLevel : MonoBehaviour {

	void OnClick(){
		if(Singleton<GameManager>.Instance.currentLevelIndex < 21){
		
			Singleton<GameManager>.Instance.LoadLevel(Singleton<GameManager>.Instance.currentLevelIndex);
		}else{
			Singleton<GameManager>.Instance.BackToMenu();
		}
	}

}
