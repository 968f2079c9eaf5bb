/*
 * Logs the quit choice to analytics, then exits the application when clicked.
 */
using UnityEngine;

public class ButtonCloseGame : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		
	}
	
	void OnClick(){
        GoogleAnalytics.instance.LogEvent("Backpage button click", "Yes (Quit)");
        Application.Quit();
	}
}
