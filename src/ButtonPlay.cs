/*
 * Level-select button that loads its level only when that level is unlocked.
 */
using UnityEngine;

public class ButtonPlay : MonoBehaviour {
	
	public GameObject parentWindow;
	public int levelIndex;
	public GameObject lockedSprite;
	
	// Use this for initialization
	void Start () {
		// The lock overlay shows when the unlocked level is below this button's index, e.g.
		// unlocked 3 and index 5.
		if(PlayerInfo.currentUnlockedLevel<levelIndex){
			lockedSprite.SetActiveRecursively(true);
		}else{
			lockedSprite.SetActiveRecursively(false);
		}
	}
	
	void OnClick(){
		if(PlayerInfo.currentUnlockedLevel>=levelIndex){
			Singleton<GameManager>.Instance.LoadLevel(levelIndex);
			Destroy(parentWindow);
		}
	}
}
