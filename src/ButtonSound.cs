/*
 * Sound toggle whose on and off sprites mirror PlayerInfo.soundOn.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour {

	public UISprite spriteOn;
	public UISprite spriteOff;
	
	// Use this for initialization
	void Start () {
		if(PlayerInfo.soundOn){
			spriteOn.gameObject.SetActiveRecursively(true);
			spriteOff.gameObject.SetActiveRecursively(false);
		}else{			
			spriteOn.gameObject.SetActiveRecursively(false);
			spriteOff.gameObject.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Each click flips the flag and sets both the game manager's and NGUI's volume to 0 or 1 to
	/// match. It then swaps the sprites and calls PlayerInfo.SaveValues.
	/// </summary>
	void OnClick(){
		if(PlayerInfo.soundOn){
			Singleton<GameManager>.Instance.soundVolume = 0f;
			NGUITools.soundVolume = 0f;
			PlayerInfo.soundOn = false;
			spriteOn.gameObject.SetActiveRecursively(false);
			spriteOff.gameObject.SetActiveRecursively(true);
		}else{
			Singleton<GameManager>.Instance.soundVolume = 1f;
			NGUITools.soundVolume = 1f;
			PlayerInfo.soundOn = true;
			spriteOn.gameObject.SetActiveRecursively(true);
			spriteOff.gameObject.SetActiveRecursively(false);
		}
		PlayerInfo.SaveValues();
	}
}
