using UnityEngine;

/// <summary>
/// The player's saved data, kept in PlayerPrefs.
/// </summary>
public static class PlayerInfo
{
    public static int currentPlay;
    public static int currentUnlockedLevel;
    public static bool soundOn;

    /// <summary>
    /// A first launch has played 0 times, has level 1 unlocked and sound on.
    /// </summary>
    public static void Init()
    {
        currentPlay = PlayerPrefs.GetInt("currentPlay", 0);
        currentUnlockedLevel = PlayerPrefs.GetInt("currentUnlockedLevel", 1);
        soundOn = PlayerPrefs.GetInt("soundOn", 1) == 1;
    }

    public static void SaveValues()
    {
        PlayerPrefs.SetInt("currentPlay", currentPlay);
        PlayerPrefs.SetInt("currentUnlockedLevel", currentUnlockedLevel);
        PlayerPrefs.SetInt("soundOn", soundOn ? 1 : 0);
        PlayerPrefs.Save();
    }
}
