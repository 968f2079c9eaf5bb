/*
 * On click, spawns the level-selection window prefab and destroys the enclosing window.
 */
using UnityEngine;

public class ButtonAccept : MonoBehaviour {

	public GameObject parentWindow;
	
	void OnClick(){
		
		Instantiate(Singleton<GameManager>.Instance.prefabs.windowLevelSelection);
		Destroy(parentWindow);
	}
		
}
