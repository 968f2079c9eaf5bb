/*
 * Destroys its window on click. If the window's name contains PopupRateMe, it first logs a "No"
 * rating answer.
 */
using UnityEngine;

public class ButtonCloseWindow : MonoBehaviour {

	public GameObject parentWindow;
	
	void OnClick(){
        if (parentWindow.name.Contains("PopupRateMe"))
        {
            GoogleAnalytics.instance.LogEvent("Rate Screen", "No");
        }
		Destroy(parentWindow);
	}
}
