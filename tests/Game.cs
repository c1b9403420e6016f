using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using proEscapeMasters;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a fresh game for each test the way the host does (its scene set-up, MainMono, the
/// engine stand-in's frame loop), in a data folder of its own, and acts as a player through the
/// host's commands.
/// </summary>
static class Game
{
    public static void Start(Action setUp = null)
    {
        EngineLoop.Reset();
        typeof(MainManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(UIManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ((Dictionary<string, BasePanel>)typeof(UIManager).GetField("m_dicPanelList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Environment.SetEnvironmentVariable("WELVABEX_ADS", null);
        Environment.SetEnvironmentVariable("WELVABEX_SAFE_INSETS", null);
        setUp?.Invoke();
        GameHost.SetUpScene();
        EngineLoop.RunFrame();
    }

    public static void Do(string command) => GameHost.Execute(command);
    public static void Click(string path) => GameHost.Execute("click " + path);
    public static void Wait(float seconds) => GameHost.Wait(seconds);

    /// <summary>The active object at the end of that path, or null.</summary>
    public static GameObject Find(string path) => GameHost.FindOnScreen(path);
    public static bool Shown(string path) => Find(path) != null;
    public static string Text(string path) => Find(path).GetComponents<Text>()[0].text;

    /// <summary>What the game prints to standard output while the action runs.</summary>
    public static string Output(Action action)
    {
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { action(); } finally { Console.SetOut(old); }
        return sw.ToString();
    }

    /// <summary>Runs frames until the condition holds; false when it still fails after that long.</summary>
    public static bool WaitFor(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * Application.targetFrameRate; i++)
        {
            if (condition()) return true;
            EngineLoop.RunFrame();
        }
        return condition();
    }

    /// <summary>The level's characters, leader first.</summary>
    public static List<SinglePlayerHandle> Players() =>
        Field<List<SinglePlayerHandle>>(Field<object>(Field<object>(MainManager.Instance.CH, "SLH"), "PlH"), "m_listPlayer");

    public static SinglePlayerHandle Player(string name) =>
        Players().Find(p => Field<Transform>(p, "m_tran").name == name);

    public static T Panel<T>() where T : BasePanel, new() => UIManager.Instance.GetPanel<T>();

    public static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
}
