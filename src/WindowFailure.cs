/*
 * Failure window that shows a bottom-center AdMob banner and refetches the house banners while
 * open, then removes the AdMob banner when destroyed.
 */
using UnityEngine;

public class WindowFailure : Window
{
    void Start()
    {
        AdMobAndroid.createBanner("YOUR_ADMOB_BANNER_UNIT_ID", AdMobAndroidAd.Banner, AdMobAdPlacement.BOTTOM_CENTER);
        Singleton<GameManager>.Instance.resetBannerData();
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        AdMobAndroid.destroyBanner();
    }
}
