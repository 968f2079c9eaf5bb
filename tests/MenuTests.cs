/*
 * Launches the game through Program, with an empty or seeded prefs file, and checks the menu flow:
 * loading, the main menu, the sound and vehicle choices, level selection, promotional feeds and
 * the rate popup. Launch takes command scripts as Run does, and a second Launch in one test starts
 * again from the prefs that the first one wrote. The assertions read the window list, named
 * objects, the output log of ad, analytics and link calls, and static fields on Game, PlayerInfo
 * and NGUITools.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static Program;

public class MenuTests : GameTest
{
    [Fact]
    public void LaunchLoadsAndSavesDataStartsAdsFetchesFeedsAndOpensTheMainMenu()
    {
        // One second in, the launch is still loading; three more seconds reach the initial state
        // with only the main menu open.
        Launch("wait 1");
        Assert.True(InState(s => s.loading));
        Assert.NotNull(GameObject.FindGameObjectWithTag("LOADING"));

        Run("wait 3");
        Assert.True(InState(s => s.initial));
        Assert.Null(GameObject.FindGameObjectWithTag("LOADING"));
        Assert.Equal(new[] { "WindowMainMenu(Clone)" }, Windows());
        // The first launch writes currentPlay=1 and leaves the sound at full volume.
        Assert.Contains("currentPlay=1", File.ReadAllText(prefs));
        Assert.Equal(1f, NGUITools.soundVolume);
        Assert.Contains("AdMob: init", output.ToString());
        // Promo slot 3 and banner slot 4 are filled from the default feeds by the end of the
        // launch.
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.game3", Game.GetPreAdURL(3));
        Assert.NotNull(Game.GetPreBannerTexture(3));
        Assert.NotNull(Game.GetBannerTexture(4));
    }

    [Fact]
    public void FirstLaunchDefaultsAndTheLaunchCounterWrapsFrom4To1()
    {
        Launch("wait 4");
        Assert.Equal(1, PlayerInfo.currentPlay);
        Assert.Equal(1, Game.currentLevelIndex);
        Assert.True(PlayerInfo.soundOn);

        // A stored counter of 4 wraps to 1 on the next launch, the starting level index follows
        // the unlocked level (5 here), and no rate popup opens at this count.
        File.WriteAllText(prefs, "currentPlay=4\ncurrentUnlockedLevel=5\nsoundOn=1\n");
        Launch("wait 4");
        Assert.Equal(1, PlayerInfo.currentPlay);
        Assert.Equal(5, Game.currentLevelIndex);
        Assert.Equal(new[] { "WindowMainMenu(Clone)" }, Windows());
    }

    [Fact]
    public void PromoFeedsSkipBadSlotIdsAndDropQueryStrings()
    {
        // The feed files sit in a temp folder, laid out as host and path, that the launch reads
        // through WWW_ROOT.
        string root = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(root, "ads.example/ad"));
        Directory.CreateDirectory(Path.Combine(root, "ads.example/img"));
        // One byte is enough for the image, since the test only checks that a texture object comes
        // back.
        File.WriteAllBytes(Path.Combine(root, "ads.example/img/x.png"), new byte[] { 1 });
        // Only the p2 entry lands in pre-ad slot 2; the empty id and p7 leave slot 1 empty, and
        // the ?v=9 query is dropped from the image URL, so x.png is found on disk.
        File.WriteAllText(Path.Combine(root, "ads.example/ad/2.json"), "{\"slots\": [{\"slotid\": \"\", \"adurl\": \"a\", \"imgurl\": \"\"}, {\"slotid\": \"p7\", \"adurl\": \"b\", \"imgurl\": \"\"}, {\"slotid\": \"p2\", \"adurl\": \"c\", \"imgurl\": \"http://ads.example/img/x.png?v=9\"}]}");
        // The ids a and b9a fill none of ad slots 0 to 4.
        File.WriteAllText(Path.Combine(root, "ads.example/ad/32.json"), "{\"slots\": [{\"slotid\": \"a\", \"adurl\": \"d\", \"imgurl\": \"\"}, {\"slotid\": \"b9a\", \"adurl\": \"e\", \"imgurl\": \"\"}]}");
        System.Environment.SetEnvironmentVariable("WWW_ROOT", root);
        try
        {
            Launch("wait 4");
        }
        finally
        {
            // Cleared in finally so that later launches don't read this folder, even when Launch
            // throws.
            System.Environment.SetEnvironmentVariable("WWW_ROOT", null);
        }
        Assert.Equal("c", Game.GetPreAdURL(2));
        Assert.NotNull(Game.GetPreBannerTexture(2));
        Assert.Equal(string.Empty, Game.GetPreAdURL(1));
        Assert.Null(Game.GetPreBannerTexture(1));
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(string.Empty, Game.GetAdURL(i));
        }
    }

    [Fact]
    public void MenuButtonsMoveBetweenWindowsAndOpenTheLink()
    {
        // Progress is seeded above level 1, so this run doesn't start from first-play defaults.
        File.WriteAllText(prefs, "currentUnlockedLevel=2\n");
        Launch("wait 4", "click ButtonStart");
        Assert.Equal(new[] { "WindowVehicleSelection(Clone)" }, Windows());
        Run("click ButtonBack");
        Assert.Equal(new[] { "WindowMainMenu(Clone)" }, Windows());
        Run("click ButtonMoreGames");
        // The more-games button logs an OpenURL line with a store search link.
        Assert.Contains("OpenURL: market://search?q=pub:Example", output.ToString());
        // Accept on the vehicle window moves on to the level selection.
        Run("click ButtonStart", "click ButtonAccept");
        Assert.Equal(new[] { "WindowLevelSelection(Clone)" }, Windows());
    }

    [Fact]
    public void SoundChoiceOutlivesARestart()
    {
        // One click mutes both the NGUI volume and the game's own volume.
        Launch("wait 4", "click ButtonSound");
        Assert.Equal(0f, NGUITools.soundVolume);
        Assert.Equal(0f, Game.soundVolume);

        // On restart the muted choice is read back from prefs: the sound-off icon shows, the
        // sound-on one is hidden, and a second click restores volume 1.
        Launch("wait 4");
        Assert.False(PlayerInfo.soundOn);
        Assert.Equal(0f, NGUITools.soundVolume);
        Assert.NotNull(Find("SoundOff"));
        Assert.Null(Find("SoundOn"));
        Run("click ButtonSound");
        Assert.Equal(1f, Game.soundVolume);
        Assert.NotNull(Find("SoundOn"));
    }

    [Fact]
    public void VehicleAndColourAreRecordedAndTheShowVehicleIsRepainted()
    {
        // The button names count from one while the stored indexes count from zero: Vehicle2 gives
        // vehicle index 1, Color3 gives colour 2, and the show vehicle's chassis takes colors[2].
        Launch("wait 4", "click ButtonStart", "click Vehicle2", "click Color3");
        Assert.Equal(1, Game.currentVehicleIndex);
        Assert.Equal(2, Game.GetVehicleCurrentColor());
        RotatingTractor show = Find("ShowVehicle").GetComponent<RotatingTractor>();
        Assert.Equal(show.colors[2], show.chassis.material.color);
        // The show vehicle keeps turning about y, so its heading differs after 1 s.
        float heading = show.transform.eulerAngles.y;
        Run("wait 1");
        Assert.NotEqual(heading, show.transform.eulerAngles.y);
    }

    [Fact]
    public void LevelSelectionLocksLevelsAboveTheUnlockedOneAndLoadsOnlyUnlockedOnes()
    {
        File.WriteAllText(prefs, "currentUnlockedLevel=3\n");
        Launch("wait 4", "click ButtonStart", "click ButtonAccept");
        // The level selection shows a banner ad, and clicking an unlocked level hides it before
        // the load begins.
        Assert.True(AdMobAndroid.bannerShown);
        // A child UISprite marks a locked button: unlocked Level3 has none and Level4 has one.
        Assert.Null(Find("Level3").GetComponentInChildren<UISprite>());
        Assert.NotNull(Find("Level4").GetComponentInChildren<UISprite>());

        // Clicking a locked level loads nothing, and the selection is still open after 4 s.
        Run("click Level4", "wait 4");
        Assert.Equal(new[] { "WindowLevelSelection(Clone)" }, Windows());
        Run("click Level3");
        Assert.False(AdMobAndroid.bannerShown);
        Run("wait 4");
        Assert.True(InState(s => s.actionPhase));
        Assert.Equal(3, Game.currentLevelIndex);
    }

    [Fact]
    public void FirstPlaySkipsTheLevelSelectionOnce()
    {
        // The first play goes straight into level 1; returning to the menu after it opens the
        // level selection.
        PlayLevel1();
        Assert.True(InState(s => s.actionPhase));
        Assert.Equal(1, Game.currentLevelIndex);

        Run("enter Goal1", "click ButtonBackToMenu", "wait 4");
        Assert.Equal(new[] { "WindowLevelSelection(Clone)" }, Windows());
    }

    [Fact]
    public void RateMePopupOpensOnTheFourthLaunchAndAsksOnceMoreBeforeTheStore()
    {
        // A stored count of 3 makes this the fourth launch, which opens the rate popup over the
        // main menu.
        File.WriteAllText(prefs, "currentPlay=3\n");
        Launch("wait 4");
        Assert.Equal(new[] { "WindowMainMenu(Clone)", "PopupRateMe(Clone)" }, Windows());
        Assert.NotNull(Find("AskText"));
        // The first rate click only swaps the ask text for the confirm text and opens no link; the
        // second logs Yes, opens the store page and closes the popup.
        Run("click ButtonRateMe");
        Assert.NotNull(Find("ConfirmText"));
        Assert.DoesNotContain("OpenURL", output.ToString());
        Run("click ButtonRateMe");
        Assert.Contains("Analytics: Rate Screen / Yes", output.ToString());
        Assert.Contains("OpenURL: market://details?id=", output.ToString());
        Assert.Equal(new[] { "WindowMainMenu(Clone)" }, Windows());
    }

    [Fact]
    public void ClosingTheRateMePopupIsLoggedAsNo()
    {
        File.WriteAllText(prefs, "currentPlay=3\n");
        // Declining logs No to analytics and closes the popup, leaving the main menu.
        Launch("wait 4", "click ButtonNo");
        Assert.Contains("Analytics: Rate Screen / No", output.ToString());
        Assert.Equal(new[] { "WindowMainMenu(Clone)" }, Windows());
    }
}
