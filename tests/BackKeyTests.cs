/*
 * Plays whole launches with the escape key. In menus and in play it opens the pre-close window; in
 * play it also pauses time and hides the banner, and a second press undoes both. The window's
 * buttons resume, open promo links, rate and quit.
 */
using UnityEngine;
using Xunit;
using static Program;

public class BackKeyTests : GameTest
{
    [Fact]
    public void EscapePausesWithThePreCloseWindowAndASecondEscapeResumes()
    {
        Launch("wait 4", "click ButtonStart", "click ButtonAccept", "wait 1", "key escape", "keyup escape");
        Assert.Equal(new[] { "WindowPreClose(Clone)" }, Windows());
        // A second escape before play closes the window, and four seconds later the game is in its
        // action phase.
        Run("key escape", "keyup escape", "wait 4");
        Assert.True(InState(s => s.actionPhase));

        Run("key escape", "keyup escape");
        Assert.Equal(new[] { "WindowPreClose(Clone)" }, Windows());
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AdMobAndroid.bannerHidden);
        Run("key escape", "keyup escape");
        Assert.Empty(Windows());
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AdMobAndroid.bannerHidden);
    }

    [Fact]
    public void ThePreCloseWindowResumesShowsPromosAndQuits()
    {
        Launch("wait 4", "key escape", "keyup escape", "click ButtonResume");
        Assert.Equal(new[] { "WindowMainMenu(Clone)" }, Windows());
        Assert.Equal(1f, Time.timeScale);

        Run("key escape", "keyup escape");
        Assert.NotNull(Find("PreBanner1").GetComponent<UITexture>().mainTexture);
        Run("click PreBanner1");
        // OpenURL only writes to the console, which the test base redirects into output.
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.game1", output.ToString());
        Run("click ButtonRate");
        Assert.Contains("Analytics: Backpage button click / Rate (Open store)", output.ToString());
        Run("click ButtonCloseGame");
        Assert.True(Engine.quitRequested);
    }
}
