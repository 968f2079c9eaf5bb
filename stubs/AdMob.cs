// Stand-in for the AdMob plug-in for Android. An ad service is not rebuilt: this keeps and prints
// the banner's state, and never delivers an interstitial.
using System;

public enum AdMobAndroidAd
{
    Banner
}

public enum AdMobAdPlacement
{
    BOTTOM_CENTER,
    BOTTOM_RIGHT
}

public static class AdMobAndroid
{
    public static bool bannerShown;
    public static bool bannerHidden;

    public static void init(string publisherId)
    {
        Console.WriteLine("AdMob: init " + publisherId);
    }

    public static void requestInterstital(string unitId)
    {
        Console.WriteLine("AdMob: interstitial requested " + unitId);
    }

    public static void createBanner(string unitId, AdMobAndroidAd type, AdMobAdPlacement placement)
    {
        bannerShown = true;
        Console.WriteLine("AdMob: banner shown at " + placement);
    }

    public static void destroyBanner()
    {
        bannerShown = false;
        Console.WriteLine("AdMob: banner destroyed");
    }

    public static void hideBanner(bool hide)
    {
        bannerHidden = hide;
        Console.WriteLine("AdMob: banner " + (hide ? "hidden" : "unhidden"));
    }
}
