/*
 * Central singleton that owns game state and scene flow: Start builds the state objects, restores
 * player settings, requests ads and starts the loading and banner coroutines, and Update drives
 * the current state each frame. Scene changes run as coroutines that push a loading state, swap in
 * the Loading scene, wait up to 3 seconds for a pending interstitial to clear, then load content
 * scenes additively and log the time taken. The per-run fields (gear, score, wheel input, goals)
 * are read and written through Instance by HUD components such as ScoreShow, TipText and Wheelie.
 * Two coroutines fill house-ad banner slots from JSON feeds for PreBanner and the end windows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Prefab references assigned in the inspector; GameManager instantiates the menu, level-selection,
/// rate-me and pre-close windows from them.
/// </summary>
[System.Serializable]
public class Prefabs
{
    public GameObject windowMainMenu;
    public GameObject windowLevelSelection;
    public GameObject windowVehicleSelection;
    public GameObject windowVictory;
    public GameObject windowFailure;
    public GameObject windowEndGame;
    public GameObject fxCrash;
    public GameObject fxGoal;
    public GameObject fxPipeSmoke;
    public GameObject fxTrail;
    public GameObject popUpRateMe;
    public GameObject windowPreClose;
}

public class GameManager : Singleton<GameManager>
{
    const float MIN_LOADING_TIME = 0.1f;
    const string preCloseUrl = "http://ads.example/ad/2.json";

    //just to quick-start in action phase.
    public bool skipStart;

    //Keep pre-loaded prefabs here
    public Prefabs prefabs;

    //Current state
    public int currentLevelIndex = 0;
    public int currentVehicleIndex = 0;
    private int currentCameraIndex = 0;
    private int currentColorIndex = 0;
    public int currentGear = 0;

    public float acumWheelRotation = 0;
    public bool accelerating = false;
    public bool wheelie;
    /// <summary>
    /// Counts down by deltaTime in Update; while it is above zero, Wheelie blocks wheelies and
    /// shows the remaining seconds.
    /// </summary>
    public float wheelieRecharge = 0;
    public bool breaking = false;
    private float currentTime = 0;
    public int score = 0;
    public int carsCrashed = 0;
    public StateManager stateManager;
    public GameStates gameStates;

    private bool preCloseStatus;
    private bool interstitialPending = false;

    /// <summary>
    /// Incremented by IncDefeatCount and tested by ShowDefeatInterstitial against
    /// defeatInterstitialAmount.
    /// </summary>
    public int defeatCrashAmount = 0;

    /// <summary>
    /// currentGoals is the index of the last goal reached, -1 before any, so currentGoals + 1 is
    /// the next goal area that ScoreShow reads.
    /// </summary>
    public List<Transform> goalAreas = new List<Transform>();
    public int currentGoals = -1;

    public float steer = 100f;

    public float soundVolume = 1f;

    const string url = "http://ads.example/ad/32.json";
    const string gameName = "";

    /// <summary>
    /// Pre-close slots are indexed by the last character of a feed slot id, 0 to 3; the textures
    /// are filled asynchronously and stay null until loaded.
    /// </summary>
    private string[] preBannerURL = { string.Empty, string.Empty, string.Empty, string.Empty };
    private string[] preBannerImageURL = { string.Empty, string.Empty, string.Empty, string.Empty };
    private Texture[] preBannerTextures = new Texture[4];

    /// <summary>
    /// Regular banner slots are indexed by the second-to-last character of the slot id, 0 to 4.
    /// </summary>
    private string[] bannerURL = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    private string[] bannerImageURL = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    private Texture[] bannerTextures = new Texture[5];

    /// <summary>
    /// FetchBannerData compares a slot id's last character with one of this string's characters at
    /// index 1 to 4, picked at random for each fetch.
    /// </summary>
    const string adCode = "-abcdef";

    /// <summary>
    /// Cleared by LoadLevel, so WindowLevelSelection's jump to level 1 can happen only before the
    /// first level load of the session.
    /// </summary>
    public bool allowLevelSelectSkip = true;

    public int defeatInterstitialAmount = 3;

    /// <summary>
    /// The state objects must exist before any SetState or PushState call.
    /// </summary>
    void Start()
    {
        //Initialize StateManager. This should be in the very beginning
        stateManager = new StateManager();

        //Initialize states
        gameStates.initial = new Initial();
        gameStates.actionPhase = new ActionPhase();
        gameStates.pause = new Pause();
        gameStates.victory = new Victory();
        gameStates.defeat = new Defeat();
        gameStates.loading = new Loading();

        if (!skipStart)
        {
            //Start with initial state
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            PlayerInfo.Init();
            // currentPlay cycles 1, 2, 3, 4, 1 and is saved on each launch; InitialLoading reads
            // it for the rate-me popup.
            PlayerInfo.currentPlay++;

            if (PlayerInfo.currentPlay > 4)
            {
                PlayerInfo.currentPlay = 1;
            }
            PlayerInfo.SaveValues();

            if (PlayerInfo.soundOn)
            {
                NGUITools.soundVolume = 1f;
                soundVolume = 1f;
            }
            else
            {
                NGUITools.soundVolume = 0f;
                soundVolume = 0f;
            }

            currentLevelIndex = PlayerInfo.currentUnlockedLevel;

            stateManager.SetState(gameStates.initial);

            AdMobAndroid.init("YOUR_ADMOB_PUBLISHER_ID");

            // Guarded so that only one interstitial request is outstanding; the same flag makes
            // the loading coroutines wait for the ad.
            if (!isInterstitialPending())
            {
                AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
                setInterstitialPending(true);
            }

            // Start fetching ad banners.
            StartCoroutine(FetchBannerData());
            StartCoroutine(FetchPreCloseBannerData());

            StartCoroutine(InitialLoading());
        }
        else
        {
            // Skips PlayerInfo, ads and scene loading, so the action scene must already be open.
            stateManager.SetState(gameStates.actionPhase);
        }
    }

    void Update()
    {
        // Can dip slightly below zero on the final frame; Wheelie treats anything not above zero
        // as recharged.
        if (wheelieRecharge > 0) wheelieRecharge -= Time.deltaTime;

        //Update in the topdown level. Lowerlevels update from here
        stateManager.GetCurrentState().Update();

        // The pre-close flag stops repeated presses from stacking windows; WindowPreClose clears
        // it, restores the time scale and shows the banner again.
        if (Input.GetKeyDown(KeyCode.Escape) && isPreCloseOpen() == false)
        {
            Object.Instantiate(Singleton<GameManager>.Instance.prefabs.windowPreClose);
            setPreClose(true);

            Time.timeScale = 0f;
            AdMobAndroid.hideBanner(true);
        }
    }

    /// <summary>
    /// loadingTime keeps accumulating across the ad wait and the scene load, so the logged figure
    /// covers both.
    /// </summary>
    IEnumerator InitialLoading()
    {
        stateManager.PushState(gameStates.loading);
        // Non-additive, so it replaces the open scenes; the yield lets that take effect before the
        // additive load starts.
        Application.LoadLevel("Loading");
        yield return null;

        float loadingTime = 0f;

        // Waits while an interstitial is pending, giving up after 3 seconds of frames; the flag is
        // cleared through setInterstitialPending.
        if (interstitialPending)
        {
            do
            {
                loadingTime += Time.deltaTime;
                yield return null;
            }
            while (loadingTime < 3.0f && interstitialPending);
        }

        AsyncOperation asyncOperation = Application.LoadLevelAdditiveAsync("MainMenu");
        do
        {
            loadingTime += Time.deltaTime;
            yield return null;
        } while (!asyncOperation.isDone);

        GoogleAnalytics.instance.LogEvent("Loading times", "Initial - " + loadingTime + " seconds [AD POP: " + (interstitialPending ? "YES [FAIL]" : "YES [PASS]") + "]");

        // Removes the Loading scene's root, tagged LOADING, leaving only the additively loaded
        // content.
        DestroyImmediate(GameObject.FindGameObjectWithTag("LOADING"));
        Instantiate(prefabs.windowMainMenu);
        // Every fourth launch, the rate-me popup opens over the main menu.
        if (PlayerInfo.currentPlay == 4)
        {
            Instantiate(prefabs.popUpRateMe);
        }
        // Undoes the push at the start and returns to the initial state set in Start.
        stateManager.PopState();
    }

    /// <summary>
    /// The index is recorded before the routine starts because the routine builds the scene name
    /// from it.
    /// </summary>
    public void LoadLevel(int levelIndex)
    {
        allowLevelSelectSkip = false;
        Singleton<GameManager>.Instance.currentLevelIndex = levelIndex;
        StartCoroutine(LoadLevelRoutine());
    }

    IEnumerator LoadLevelRoutine()
    {
        //Setup initial parameters after last game
        currentGear = 0;
        score = 0;
        carsCrashed = 0;
        accelerating = false;
        wheelie = false;
        breaking = false;
        acumWheelRotation = 0;
        currentTime = 0;

        stateManager.PushState(gameStates.loading);
        Application.LoadLevel("Loading");
        yield return null;

        float loadingTime = 0f;
        bool adPopExpected = false;

        if (interstitialPending)
        {
            adPopExpected = true;
            do
            {
                loadingTime += Time.deltaTime;
                yield return null;
            }
            while (loadingTime < 3.0f && interstitialPending);
        }

        // Scene names are zero-padded to three digits, so index 7 loads Level007.
        AsyncOperation asyncOperation = Application.LoadLevelAdditiveAsync("Level" + Singleton<GameManager>.Instance.currentLevelIndex.ToString("000"));

        do
        {
            loadingTime += Time.deltaTime;
            yield return null;
        } while (!asyncOperation.isDone);

        asyncOperation = Application.LoadLevelAdditiveAsync("MapContain");

        do
        {
            loadingTime += Time.deltaTime;
            //Give a physics iteration for the wheelcolliders to check if the car is 'jumping'
            GameObject.FindGameObjectWithTag("VEHICLE").rigidbody.isKinematic = true;
            yield return null;
        } while (!asyncOperation.isDone);

        // Physics resumes only after MapContain has finished loading.
        GameObject.FindGameObjectWithTag("VEHICLE").rigidbody.isKinematic = false;
        // The AD POP tag reads NO when no ad was pending, PASS when the ad cleared within the wait
        // and FAIL when the wait timed out.
        GoogleAnalytics.instance.LogEvent("Loading times", "Level " + Singleton<GameManager>.Instance.currentLevelIndex + " - " + loadingTime + " seconds [AD POP: " + (adPopExpected ? (interstitialPending ? "YES [FAIL]" : "YES [PASS]") : "NO") + "]");
        DestroyImmediate(GameObject.FindGameObjectWithTag("LOADING"));
        // Pushed on top of the loading state rather than replacing it.
        stateManager.PushState(gameStates.actionPhase);
    }

    public void BackToMenu()
    {
        StartCoroutine(BackToMenuRoutine());
    }

    IEnumerator BackToMenuRoutine()
    {
        stateManager.PushState(gameStates.loading);
        Application.LoadLevel("Loading");
        yield return null;

        float loadingTime = 0f;
        bool adPopExpected = false;

        if (interstitialPending)
        {
            adPopExpected = true;
            do
            {
                loadingTime += Time.deltaTime;
                yield return null;
            }
            while (loadingTime < 3.0f && interstitialPending);
        }

        AsyncOperation asyncOperation = Application.LoadLevelAdditiveAsync("MainMenu");
        do
        {
            loadingTime += Time.deltaTime;
            yield return null;
        } while (!asyncOperation.isDone);

        GoogleAnalytics.instance.LogEvent("Loading times", "BackToMenu - " + loadingTime + " seconds [AD POP: " + (adPopExpected ? (interstitialPending ? "YES [FAIL]" : "YES [PASS]") : "NO") + "]");
        DestroyImmediate(GameObject.FindGameObjectWithTag("LOADING"));
        // Uses SetState instead of popping the loading state pushed at the start of this routine.
        stateManager.SetState(gameStates.initial);
        
        // Returning from a level lands on level selection rather than the main menu.
        Instantiate(prefabs.windowLevelSelection);
    }

    /// <summary>
    /// Unlocks and saves only when the new index passes the stored unlock. Example: with 3 unlocked
    /// and level 3 finished, the index becomes 4 and 4 is saved; replaying level 1 moves the index
    /// to 2 and saves nothing.
    /// </summary>
    public void IncrementLevel()
    {
        currentLevelIndex++;
        if (currentLevelIndex > PlayerInfo.currentUnlockedLevel)
        {
            PlayerInfo.currentUnlockedLevel = currentLevelIndex;
            PlayerInfo.SaveValues();
        }
    }

    public bool isPreCloseOpen()
    {
        return preCloseStatus;
    }

    public void setPreClose(bool state)
    {
        preCloseStatus = state;
    }

    public bool isInterstitialPending()
    {
        return interstitialPending;
    }

    public void setInterstitialPending(bool state)
    {
        interstitialPending = state;
    }

    /// <summary>
    /// Fetches the pre-close feed and maps each slot to a pre-banner index from the last character
    /// of its slot id. It keeps the ad link and the image URL without its query string, then
    /// downloads the images for slots 1 to 3 one after another.
    /// </summary>
    IEnumerator FetchPreCloseBannerData()
    {
        var wwwJSON = new WWW(preCloseUrl);
        yield return wwwJSON;

        var rootNode = JSON.Parse(wwwJSON.text);
        // An empty or failed response gives no root node, and no banner is filled.
        if (rootNode == null)
        {
            wwwJSON.Dispose();
            yield break;
        }

        foreach (JSONNode node in rootNode["slots"].AsArray)
        {
            string slotid = (string)node["slotid"];
            // Slot ids whose last character is not a digit 0 to 3 give -1 and are skipped.
            int bannerID = SlotIndex(slotid, 1, preBannerURL.Length);
            if (bannerID < 0)
            {
                continue;
            }
            preBannerURL[bannerID] = (string)node["adurl"];
            preBannerImageURL[bannerID] = (string)node["imgurl"];

            // Everything from the first "?" is cut, so "img.png?v=3" becomes "img.png".
            int queryIndex = preBannerImageURL[bannerID].IndexOf("?");
            if (queryIndex >= 0)
            {
                preBannerImageURL[bannerID] = preBannerImageURL[bannerID].Substring(0, queryIndex);
            }
        }

        wwwJSON.Dispose();

        // The slot 0 image is not downloaded; PreBanner polls until the texture for its index is
        // non-null.
        for (int i = 1; i <= 3; i++)
        {
            var wwwImage = new WWW(preBannerImageURL[i]);
            yield return wwwImage;

            preBannerTextures[i] = wwwImage.texture;

            wwwImage.Dispose();
        }
    }

    /// <summary>
    /// Called by WindowVictory and WindowFailure so the banners are fetched again each time one of
    /// them opens.
    /// </summary>
    public void resetBannerData()
    {
        StartCoroutine(FetchBannerData());
    }

    /// <summary>
    /// Follows the same flow as the pre-close fetch, but one randomly chosen code character per
    /// fetch decides which slots are accepted.
    /// </summary>
    IEnumerator FetchBannerData()
    {
        var wwwJSON = new WWW(url);
        yield return wwwJSON;
        var rootNode = JSON.Parse(wwwJSON.text);
        // An empty or failed response gives no root node, and no banner is filled.
        if (rootNode == null)
        {
            wwwJSON.Dispose();
            yield break;
        }

        // The integer overload of Random.Range excludes the maximum, so this yields 1 to 4.
        int randomVal = Random.Range(1, 5);

        foreach (JSONNode node in rootNode["slots"].AsArray)
        {
            string slotid = (string)node["slotid"];
            int bannerID = SlotIndex(slotid, 2, bannerURL.Length);

            // A slot needs a digit from 0 to 4 in the second-to-last position and must end with
            // the chosen code character.
            if (bannerID >= 0 && slotid[slotid.Length - 1] == adCode[randomVal])
            {
                bannerURL[bannerID] = (string)node["adurl"];
                bannerImageURL[bannerID] = (string)node["imgurl"];

                int queryIndex = bannerImageURL[bannerID].IndexOf("?");
                if (queryIndex >= 0)
                {
                    bannerImageURL[bannerID] = bannerImageURL[bannerID].Substring(0, queryIndex);
                }
            }
        }

        wwwJSON.Dispose();

        //explicitly ignore the first ad -1, as this won't be used in any of the games
        for (int i = 1; i < 5; i++)
        {
            var www = new WWW(bannerImageURL[i]);
            yield return www;

            bannerTextures[i] = www.texture;

            www.Dispose();
        }
    }

    /// <summary>
    /// Reads the character fromEnd places from the end as a decimal digit, returning -1 for a null
    /// or too-short id or a digit outside 0 to count-1. Example: "ab3c" with fromEnd 2 and count 5
    /// gives '3' and returns 3; "abXc" gives 'X' - '0' = 40 and returns -1.
    /// </summary>
    private static int SlotIndex(string slotid, int fromEnd, int count)
    {
        if (slotid == null || slotid.Length < fromEnd)
        {
            return -1;
        }
        int index = slotid[slotid.Length - fromEnd] - '0';
        return (index >= 0 && index < count) ? index : -1;
    }

    /// <summary>
    /// The getters index the arrays directly, so an index outside the array sizes of 4 and 5
    /// throws.
    /// </summary>
    public string GetPreAdURL(int bannerIndex)
    {
        return preBannerURL[bannerIndex];
    }

    public Texture GetPreBannerTexture(int bannerIndex)
    {
        return preBannerTextures[bannerIndex];
    }

    public string GetAdURL(int bannerIndex)
    {
        return bannerURL[bannerIndex];
    }

    public Texture GetBannerTexture(int bannerIndex)
    {
        return bannerTextures[bannerIndex];
    }

    public int GetCurrentCameraIndex()
    {
        return currentCameraIndex;
    }

    public void SetCurrentCameraIndex(int index)
    {
        currentCameraIndex = index;
    }

    public int GetVehicleCurrentColor()
    {
        return currentColorIndex;
    }

    public void SetVehicleCurrentColor(int colorIndex)
    {
        currentColorIndex = colorIndex;
    }

    public float GetCurrentTime()
    {
        return currentTime;
    }

    public void SetCurrentTime(float newTime)
    {
        currentTime = newTime;
    }

    public void IncDefeatCount()
    {
        defeatCrashAmount++;
    }

    /// <summary>
    /// True whenever the count is a multiple of defeatInterstitialAmount; with 3 that is the 3rd,
    /// 6th and 9th defeat, and also a count of 0. defeatInterstitialAmount must be nonzero because
    /// it is the divisor.
    /// </summary>
    public bool ShowDefeatInterstitial()
    {
        if (defeatCrashAmount % defeatInterstitialAmount == 0)
        {
            return true;
        }
        return false;
    }
}
