// The start: the host does the engine's part for the game. It builds the boot scene's objects, runs the
// player loop in real time and passes typed commands in (see README.md). Tests boot the game with Boot().
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>The boot scene: one GameObject, the boot root, holding GamePlay, ResUpdate, SoundMgr,
    /// AdManager and TimerMgr (nothing in the game creates them).</summary>
    public static GameObject Boot()
    {
        var root = Engine.CreateBootRoot("Game");
        root.AddComponent<GamePlay>();
        root.AddComponent<ResUpdate>();
        root.AddComponent<SoundMgr>();
        root.AddComponent<AdManager>();
        root.AddComponent<TimerMgr>();
        return root;
    }

    public static float FrameTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); } }

    /// <summary>Runs frames for the given game time.</summary>
    public static void Wait(float seconds)
    {
        for (float t = 0; t < seconds; t += FrameTime) Engine.Frame(FrameTime);
    }

    /// <summary>Taps the active object at a path of names from a root: a Button is clicked, a Toggle
    /// flipped, an IPointerClickHandler clicked, a world object with a collider touched.</summary>
    public static bool Tap(string path)
    {
        var go = Engine.Lookup(path);
        if (go == null || !go.activeInHierarchy) return false;
        if (go.GetComponents<IPointerClickHandler>().Length == 0 && go.GetComponents<Collider>().Length > 0)
        {
            EngineInput.Tap(go);
            return true;
        }
        var data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = go } };
        var canvas = go.GetComponentInParent<Canvas>();
        data.position = RectTransformUtility.WorldToScreenPoint(canvas != null ? canvas.worldCamera : null, go.transform.position);
        return ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>Sets an InputField's text.</summary>
    public static bool Type(string path, string text)
    {
        var field = Engine.Lookup(path)?.GetComponent<InputField>();
        if (field == null) return false;
        field.text = text;
        return true;
    }

    /// <summary>Each open window with the paths and texts of its active Texts, Buttons and Toggles.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (var root in Engine.Roots()) ListWindows(root.transform, root.name, sb);
        return sb.ToString();
    }

    static void ListWindows(Transform t, string path, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        bool panel = t.name == "MainPanel" || t.name == "PopPanel" || t.name == "TipPanel";
        for (int i = 0; i < t.childCount; i++)
        {
            var c = t.GetChild(i);
            var p = path + "/" + c.name;
            if (!panel) { ListWindows(c, p, sb); continue; }
            if (!c.gameObject.activeInHierarchy) continue;
            sb.AppendLine("[" + c.name + "] " + p);
            ListWidgets(c, p, sb);
        }
    }

    static void ListWidgets(Transform t, string path, StringBuilder sb)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            var c = t.GetChild(i);
            if (!c.gameObject.activeInHierarchy) continue;
            var p = path + "/" + c.name;
            var text = Has<Text>(c);
            var toggle = Has<Toggle>(c);
            if (Has<Button>(c) != null) sb.AppendLine("  button " + p);
            if (toggle != null) sb.AppendLine("  toggle " + p + (toggle.isOn ? " [on]" : " [off]"));
            if (text != null && !string.IsNullOrEmpty(text.text)) sb.AppendLine("  text   " + p + ": " + text.text.Replace("\n", " "));
            ListWidgets(c, p, sb);
        }
    }

    // Looks without creating: below a placeholder GetComponent would add what it asks for.
    static T Has<T>(Component c) where T : Component
    {
        var all = c.gameObject.GetComponents<T>();
        return all.Length > 0 ? all[0] : null;
    }

    /// <summary>Runs one typed command; false for quit.</summary>
    public static bool Run(string line)
    {
        var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        switch (parts[0])
        {
            case "tap": Console.WriteLine(parts.Length > 1 && Tap(parts[1]) ? "tapped" : "nothing to tap there"); break;
            case "drag":
                var p = parts.Length > 2 ? (parts[1] + " " + parts[2]).Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
                if (p.Length < 4) { Console.WriteLine("drag X1 Y1 X2 Y2"); break; }
                var v = Array.ConvertAll(p, x => float.Parse(x, CultureInfo.InvariantCulture));
                EngineInput.Drag(new Vector2(v[0], v[1]), new Vector2(v[2], v[3]));
                break;
            case "type": Console.WriteLine(parts.Length > 2 && Type(parts[1], parts[2]) ? "typed" : "no input field there"); break;
            case "wait": Wait(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f); break;
            case "screen": Console.Write(Screen()); break;
            case "pause": Engine.Broadcast("OnApplicationPause", true); Engine.Broadcast("OnApplicationFocus", false); break;
            case "resume": Engine.Broadcast("OnApplicationPause", false); Engine.Broadcast("OnApplicationFocus", true); break;
            case "quit": return false;
            default: Console.WriteLine("commands: tap PATH, drag X1 Y1 X2 Y2, type PATH TEXT, wait SECONDS, screen, pause, resume, quit"); break;
        }
        return true;
    }

    public static int Main()
    {
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string l;
            while ((l = Console.In.ReadLine()) != null) lines.Add(l);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        Boot();
        var clock = Stopwatch.StartNew();
        double next = 0;
        while (!lines.IsCompleted)
        {
            Engine.Frame(FrameTime);
            next += FrameTime;
            if (lines.TryTake(out var cmd) && !Run(cmd)) break;
            var sleep = next - clock.Elapsed.TotalSeconds;
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
        return 0;
    }
}
