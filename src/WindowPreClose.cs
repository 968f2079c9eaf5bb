/*
 * Pre-close window; pressing Escape again closes it and undoes GameManager's pause by restoring
 * the time scale, the banner and the open flag.
 */
using UnityEngine;

public class WindowPreClose : Window
{
    public GameObject parentWindow;

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GoogleAnalytics.instance.LogEvent("Backpage button click", "No (Resume)");

            Destroy(parentWindow);
            Singleton<GameManager>.Instance.setPreClose(false);
            AdMobAndroid.hideBanner(false);
            Time.timeScale = 1f;
        }
    }
}
