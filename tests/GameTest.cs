using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Program;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, in a world of its own with its own saved data, and plays
/// it with the example's commands. No script may throw.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    protected readonly string prefs = Path.GetTempFileName();

    protected GameTest()
    {
        Console.SetOut(output);
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
    }

    public void Dispose()
    {
        File.Delete(prefs);
        Assert.Equal(0, Engine.errorCount);
    }

    protected static GameManager Game { get { return GameManager.Instance; } }

    /// <summary>Starts the game anew, with the saved data as it stands.</summary>
    protected void Launch(params string[] commands)
    {
        Engine.Reset();
        World.Start();
        Run(commands);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    /// <summary>From a first launch, straight into level 1.</summary>
    protected void PlayLevel1()
    {
        Launch("wait 4", "click ButtonStart", "click ButtonAccept", "wait 4");
    }

    /// <summary>With the levels up to unlocked open, into level from the level selection.</summary>
    protected void PlayLevel(int level, int unlocked)
    {
        File.WriteAllText(prefs, "currentUnlockedLevel=" + unlocked + "\n");
        Launch("wait 4", "click ButtonStart", "click ButtonAccept", "click Level" + level, "wait 4");
    }

    /// <summary>A double roll in the air, and the landing.</summary>
    protected static void Roll()
    {
        Run("press Accelerator", "velocity 0 0 10", "wheels 0 0 0 0", "spin 0 0 6", "wait 2", "spin 0 0 0", "wheels 1 1 1 1", "wait 0.1");
    }

    protected static string[] Labels()
    {
        return Visible<UILabel>().Select(l => l.text).ToArray();
    }

    protected static PlayerVehicle Vehicle { get { return Find("Vehicle").GetComponent<PlayerVehicle>(); } }

    protected bool InState(Func<GameStates, State> state)
    {
        return Game.stateManager.GetCurrentState() == state(Game.gameStates);
    }
}
