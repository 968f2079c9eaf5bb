/*
 * Victory window that refetches the house banners and shows a bottom-center AdMob banner, removing
 * it when destroyed.
 */
using UnityEngine;

public class WindowVictory : Window
{
    void Start()
    {
        Singleton<GameManager>.Instance.resetBannerData();
        AdMobAndroid.createBanner("YOUR_ADMOB_BANNER_UNIT_ID", AdMobAndroidAd.Banner, AdMobAdPlacement.BOTTOM_CENTER);
    }

    void OnDestroy()
    {
        AdMobAndroid.destroyBanner();
    }
}
