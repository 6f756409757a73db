using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's scenes from typed commands and the stand-in's input, as a player would.
public abstract class PlayTest
{
    /// <summary>
    /// Console output is redirected here so Run and During can return what the game printed.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    protected PlayTest()
    {
        // xUnit builds a new instance for each test, so each test boots afresh. Parallel runs are
        // off because Console and the singletons are shared.
        Console.SetOut(output);
        Host.Boot();
    }

    protected static Player Rider => Player.Instance;
    protected static int Score => ScoreManager.Instance.GetScore();

    // Runs typed commands; returns the screens they showed and the sounds that started meanwhile.
    protected string Run(params string[] commands)
    {
        return During(() =>
        {
            foreach (var command in commands) output.WriteLine(Host.Do(command));
        });
    }

    // What was printed while the action ran: the sounds that started, in the stand-in's speaker lines.
    protected string During(Action action)
    {
        // Only the text written after this offset belongs to the action.
        int start = output.GetStringBuilder().Length;
        action();
        return output.ToString().Substring(start);
    }

    protected static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    // Holds a key down (or lets it go) across the commands that follow.
    protected static void Hold(string key, bool down = true) => StandIn.SetControl("<Keyboard>/" + key, new Vector2(down ? 1f : 0f, 0f));

    // Steps frames until the condition holds, and fails if it does not within the time.
    protected static float Until(Func<bool> condition, float seconds)
    {
        float waited = 0f;
        // Time advances in FrameTime steps, so the returned wait is a whole number of frames. The
        // condition is checked again afterwards, so a timeout fails the test.
        for (; !condition() && waited < seconds; waited += Host.FrameTime) StandIn.Step(Host.FrameTime);
        Assert.True(condition(), $"not within {seconds} s");
        return waited;
    }

    protected static AudioSource Source(string name) => Object.FindObjectsOfType<AudioSource>().First(s => s.name == name);

    // The item that a power-up prefab of the scene carries.
    protected static Item Item(EffectType effect)
    {
        // Takes the first prefab item with the effect and throws if there is none.
        return Object.FindObjectsOfType<WaypointManager>().Single().powerUpPrefabs.Select(p => p.GetComponent<WorldItem>().itemData).First(i => i.effect == effect);
    }

    // Starts the game, lands, turns round to the open floor behind the start and runs at walk speed.
    protected void RunOnOpenFloor()
    {
        Run("click Start", "wait 0.5", "look 60 0 0.5", "wait 0.5");
        Hold("w");
        Until(() => Rider.currentSpeed >= Rider.currentWalk, 3f);
    }
}
