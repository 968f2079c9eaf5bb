/*
 * Replaces the current window with the next one on click.
 */
using UnityEngine;

public class ButtonNext : MonoBehaviour {
	
	public GameObject parentWindow;
	public GameObject nextWindow;
	
	void OnClick(){
        // The pre-close window acts as a pause: resuming logs the choice, clears the pre-close
        // flag, calls the ad banner plugin and restores time scale 1.
        if (parentWindow.name.Contains("WindowPreClose"))
        {
            GoogleAnalytics.instance.LogEvent("Backpage button click", "No (Resume)");
            Destroy(parentWindow);
            Singleton<GameManager>.Instance.setPreClose(false);
            AdMobAndroid.hideBanner(false);
            Time.timeScale = 1f;
        }
        else
        {
            Instantiate(nextWindow);
		    Destroy(parentWindow);
        }
	}
}
