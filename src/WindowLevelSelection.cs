/*
 * Level-selection window that sends a player with at most level 1 unlocked straight into level 1
 * while the skip is allowed. Otherwise it shows an AdMob banner until it is destroyed.
 */
using UnityEngine;

public class WindowLevelSelection : Window
{
    public GameObject parentWindow;

    void Start()
    {
        // LoadLevel clears allowLevelSelectSkip, so this shortcut can run only once per session.
        if (PlayerInfo.currentUnlockedLevel <= 1 && Singleton<GameManager>.Instance.allowLevelSelectSkip)
        {
            Singleton<GameManager>.Instance.LoadLevel(1);
            Destroy(parentWindow);
        }
        else
        {
            AdMobAndroid.createBanner("YOUR_ADMOB_BANNER_UNIT_ID", AdMobAndroidAd.Banner, AdMobAdPlacement.BOTTOM_RIGHT);
        }
    }

    void OnDestroy()
    {
        AdMobAndroid.destroyBanner();
    }
}
