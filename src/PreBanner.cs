/*
 * Shows one pre-close house-ad banner from GameManager's slot bannerID and opens its link when
 * clicked. The texture arrives asynchronously, so the component retries every frame until one is
 * available.
 */
using UnityEngine;

public class PreBanner : MonoBehaviour
{
    private bool textureSet;
    public int bannerID = 1;

    private void Start()
    {
        LoadTexture();
    }

    /// <summary>
    /// Polling stops once textureSet is true.
    /// </summary>
    void Update()
    {
        if (!textureSet)
        {
            LoadTexture();
        }
    }

    private void LoadTexture()
    {
        if (Singleton<GameManager>.Instance.GetPreBannerTexture(bannerID) != null)
        {
            UITexture texture = GetComponent<UITexture>();
            texture.mainTexture = Singleton<GameManager>.Instance.GetPreBannerTexture(bannerID);
            texture.MakePixelPerfect();
            textureSet = true;
        }
    }

    void OnClick()
    {
        string url = Singleton<GameManager>.Instance.GetPreAdURL(bannerID);
        // The store-page prefix is removed so that only the app id is logged; the click is logged
        // even when the URL is empty.
        GoogleAnalytics.instance.LogEvent("Backpage ad click", "Adslot: " + bannerID + ", URL: " + url.Replace("https://play.google.com/store/apps/details?id=", string.Empty));

        if (url != string.Empty)
        {
            Application.OpenURL(url);
        }
    }
}
