/*
 * Drives level play through Program's scripted commands and checks the game state that results.
 * Win replays the sequence that the tests use to win whatever level they are on, and the tests
 * chain it with menu clicks and loading waits. State is read through InState, the open windows,
 * the labels, live objects and the prefs file, so the order of the Run steps is the order the game
 * sees.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Program;

public class LevelTests : GameTest
{
    /// <summary>
    /// Order matters: Goal1 comes before the car hits and Goal2, as GoalsCountOnlyInOrder shows,
    /// and both cars must be crashed before Goal2 or the round is lost.
    /// </summary>
    void Win()
    {
        Roll();
        Run("wait 3", "enter Goal1", "hit Car1", "hit Car2", "enter Goal2", "wait 0.1");
    }

    [Fact]
    public void NextLevelRetryAndBackToMenuReloadThroughTheLoadingScene()
    {
        PlayLevel1();
        Win();
        Run("click ButtonNextLevel");
        // ButtonNextLevel resets the score to 0 and enters the loading state at once; the
        // LOADING-tagged object is gone once the 4 s wait finishes the load.
        Assert.True(InState(s => s.loading));
        Assert.Equal(0, Game.score);
        Assert.NotNull(GameObject.FindGameObjectWithTag("LOADING"));
        Run("wait 4");
        Assert.True(InState(s => s.actionPhase));
        Assert.Equal(2, Game.currentLevelIndex);
        Assert.Null(GameObject.FindGameObjectWithTag("LOADING"));
        // After a reload the vehicle's rigidbody must be back under physics, not kinematic.
        Assert.False(Vehicle.rigidbody.isKinematic);

        // On level 2, entering Goal1 at once ends in defeat (see GoalsCountOnlyInOrder), and the
        // retry reloads the same index.
        Run("enter Goal1", "click ButtonRetry", "wait 4");
        Assert.True(InState(s => s.actionPhase));
        Assert.Equal(2, Game.currentLevelIndex);

        // Going back to the menu after a level lands on the level selection, not the main menu.
        Run("enter Goal1", "click ButtonBackToMenu", "wait 4");
        Assert.True(InState(s => s.initial));
        Assert.Equal(new[] { "WindowLevelSelection(Clone)" }, Windows());
    }

    [Fact]
    public void PassingEveryGoalWinsAndUnlocksTheNextLevel()
    {
        PlayLevel1();
        Roll();
        Run("wait 3", "enter Goal1", "wait 0.1");
        // With Goal1 passed and no car hit, the label reads 0/2, and each hit raises it by one.
        Assert.Contains("0/2", Labels());
        Run("hit Car1", "hit Car2");
        Assert.Contains("2/2", Labels());
        Assert.Contains(Engine.Live(), g => g.name == "FxCrash");
        Run("enter Goal2", "wait 0.1");
        Assert.True(InState(s => s.victory));
        Assert.Equal(new[] { "WindowVictory(Clone)" }, Windows());
        // The victory window carries no retry button.
        Assert.Null(Find("ButtonRetry"));
        Assert.Equal(2, PlayerInfo.currentUnlockedLevel);
        Assert.Contains("currentUnlockedLevel=2", File.ReadAllText(prefs));
        Assert.Contains(Engine.Live(), g => g.name == "FxGoal");
    }

    [Fact]
    public void GoalsCountOnlyInOrderAndAnUnmetRequirementLoses()
    {
        PlayLevel1();
        // Goal2 before Goal1 is ignored: the goal counter stays at its start value of -1 and play
        // goes on.
        Run("enter Goal2");
        Assert.Equal(-1, Game.currentGoals);
        Assert.True(InState(s => s.actionPhase));

        Roll();
        Run("wait 3", "enter Goal1");
        Assert.Equal(0, Game.currentGoals);
        // Once it is moved far off and stopped, the vehicle is put back on Goal1, the last goal
        // passed, within 3 s.
        Vector3 goal = Find("Goal1").transform.position;
        Vehicle.transform.position = new Vector3(5f, 0f, 150f);
        Run("velocity 0 0 0", "wait 3");
        Assert.Equal(goal, Vehicle.transform.position);

        // A second hit on the same car doesn't count, so Goal2 is reached with 1 of 2 crashes and
        // the round is lost.
        Run("hit Car1", "hit Car1", "enter Goal2");
        Assert.Equal(1, Game.carsCrashed);
        Assert.True(InState(s => s.defeat));

        PlayLevel(2, 2);
        Run("enter Goal1", "wait 0.1");
        Assert.True(InState(s => s.defeat));
        Assert.Equal(new[] { "WindowFailure(Clone)" }, Windows());
        // A defeat leaves the unlocked level unchanged.
        Assert.Equal(2, PlayerInfo.currentUnlockedLevel);
    }

    [Fact]
    public void EveryThirdDefeatRequestsAnInterstitial()
    {
        PlayLevel1();
        for (int defeat = 1; defeat <= 3; defeat++)
        {
            // One request is logged before the first defeat, and Assert.Single checks that the
            // count is still one before each defeat.
            Assert.Single(Regex.Matches(output.ToString(), "interstitial requested"));
            Run("enter Goal1", "click ButtonRetry", "wait 4");
        }
        // Defeats 1 and 2 add nothing, and defeat 3 adds the second request.
        Assert.Equal(2, Regex.Matches(output.ToString(), "interstitial requested").Count);
    }

    [Fact]
    public void ProgressOnlyRisesAndIsSaved()
    {
        PlayLevel(1, 3);
        Win();
        // Winning leaves 3 here; winning level 3 from the selection then raises it to 4 and writes
        // it to prefs.
        Assert.Equal(3, PlayerInfo.currentUnlockedLevel);
        Run("click ButtonBackToMenu", "wait 4", "click Level3", "wait 4");
        Win();
        Assert.Equal(4, PlayerInfo.currentUnlockedLevel);
        Assert.Contains("currentUnlockedLevel=4", File.ReadAllText(prefs));
    }

    [Fact]
    public void NextLevelFromIndex21GoesBackToTheMenu()
    {
        PlayLevel(20, 21);
        Win();
        Assert.Equal(21, Game.currentLevelIndex);
        // From index 21, ButtonNextLevel ends in the initial state with the level selection open.
        Run("click ButtonNextLevel", "wait 4");
        Assert.True(InState(s => s.initial));
        Assert.Equal(new[] { "WindowLevelSelection(Clone)" }, Windows());
    }
}
