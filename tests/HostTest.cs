using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine is one global state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean engine and clean PlayerPrefs, with the host started as `dotnet run`
/// starts it, and drives it with the host's commands.
/// </summary>
public abstract class HostTest : IDisposable
{
    readonly StringWriter _output = new StringWriter();
    readonly TextWriter _console = Console.Out;

    protected HostTest()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt");
        File.Delete(PlayerPrefs.path);
        Restart();
    }

    public void Dispose() => Console.SetOut(_console);

    /// <summary>A new run of the host, which reads what earlier runs saved.</summary>
    protected void Restart()
    {
        Engine.Reset();
        Console.SetOut(_output);
        Host.Start();
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Host.Run(line);
    }

    protected string Printed => _output.ToString();
    protected int Count(string pattern) => Regex.Matches(Printed, pattern).Count;
    protected static GameObject Find(string name) => Host.Find(name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static GameObject Player => Find("Player(Clone)");

    protected static void OpenLevel(int level = 1) => Run($"call SceneController LoadScene Level{level}", "frames 2");

    protected static void ChooseKeys(params string[] dragged)
    {
        foreach (string pair in dragged.Length > 0 ? dragged : new[] { "KeyA SlotMoveLeft", "KeyD SlotMoveRight", "KeySpace SlotJump", "KeyE SlotInteract", "KeyShift SlotSneak" })
            Run("drag " + pair);
    }

    /// <summary>Opens the level, chooses all keys and starts it.</summary>
    protected static void Play(int level = 1)
    {
        OpenLevel(level);
        ChooseKeys();
        Run("call Orchestrator TryStart", "frames 2");
    }

    /// <summary>Puts the player at a standstill at that point.</summary>
    protected static void Place(float x, float y)
    {
        Player.transform.position = new Vector3(x, y, 0f);
        Player.GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;
    }
}
