// Test helper: a fresh game world for each test (the stand-in's world, the game's singletons, a new save
// folder), the boot as Example/ does it, and frame stepping.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class TestWorld
{
    static readonly Assembly Game = typeof(GamePlay).Assembly;

    /// <summary>Clears everything a previous test left: objects, registries, singletons, saves.</summary>
    public static void Reset()
    {
        var save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(save);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save);
        Engine.Reset();
        UnityEngine.Random.InitState(1);   // the same guests and draws every run
        foreach (var type in Game.GetTypes())
            for (var t = type; t != null && t.Assembly == Game; t = t.BaseType)
                if (t.IsGenericType && !t.ContainsGenericParameters || t == typeof(U8SDKInterface) || t == typeof(UIUtils) || t == typeof(AudioManager))
                    foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
        SDKInterfaceAndroid.RewardFails = false;
        SDKInterfaceAndroid.RewardSkipped = false;
    }

    /// <summary>A fresh world with a save holding the given keys, booted as Example/ boots the game.</summary>
    public static GameObject Boot(params (string key, object value)[] save)
    {
        Reset();
        foreach (var (key, value) in save)
            if (value is int i) DataUtils.SaveData(key, i); else DataUtils.SaveData(key, value.ToString());
        return Program.Boot();
    }

    public const string UI = "Game/UIRoot", Enter = UI + "/MainPanel/UpdateWin(Clone)/btnEnter/btnEnter";

    /// <summary>Boots with the given save and taps UpdateWin's Enter button once it shows.</summary>
    public static void BootAndEnter(params (string key, object value)[] save)
    {
        Boot(save);
        Until(() => Engine.Lookup(Enter)?.activeInHierarchy == true);
        Tap(Enter);
    }

    /// <summary>Taps by path as the host's `tap` does; fails when there is nothing to tap.</summary>
    public static void Tap(string path)
    {
        if (!Program.Tap(path)) throw new InvalidOperationException("nothing to tap at " + path);
        Frames(1);
    }

    public static string Text(string path) => Engine.Lookup(path)?.GetComponent<UnityEngine.UI.Text>().text ?? "";

    public static bool Shown(string path) => Engine.Lookup(path)?.activeInHierarchy == true;

    /// <summary>The newest alert's text (a blank alert clip has no end event, so earlier alerts stay up).</summary>
    public static string Alert()
    {
        var panel = Engine.Lookup(UI + "/TipPanel").transform;
        for (int i = panel.childCount - 1; i >= 0; i--)
            if (panel.GetChild(i).name == "AlertTip") return panel.GetChild(i).Find("txtAlertDes").GetComponent<UnityEngine.UI.Text>().text;
        return null;
    }

    /// <summary>Collects the "EXCEPTION" log lines from now on.</summary>
    public static System.Collections.Generic.List<string> Exceptions()
    {
        var list = new System.Collections.Generic.List<string>();
        Application.logMessageReceived += (msg, trace, type) => { if (type == LogType.Exception) list.Add(msg + "\n" + trace); };
        return list;
    }

    public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(1f / 30); }

    public static void Seconds(float s) { Program.Wait(s); }

    /// <summary>Runs frames until the condition holds; fails after the given game time.</summary>
    public static void Until(Func<bool> done, float seconds = 30)
    {
        for (float t = 0; t < seconds; t += 1f / 30)
        {
            if (done()) return;
            Engine.Frame(1f / 30);
        }
        if (!done()) throw new TimeoutException("condition not met in " + seconds + " s");
    }
}
