using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: plays Unity's part. Loads the scene, runs the frames and takes the typed commands of shared/JOBS.md,
/// one a line, from the file named as the argument or from standard input.
/// </summary>
public static class Program
{
    public const float FrameTime = 1f / 60f;
    static bool s_Quit;

    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        Application.quitting += () => s_Quit = true;
        GameScene.Load();
        Run(FrameTime);
        string line;
        while (!s_Quit && (line = input.ReadLine()) != null) Command(line);
        return 0;
    }

    /// <summary>Echoes and runs one typed line; an exception is printed as Unity's console shows it, and the next line goes on.</summary>
    public static void Command(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        Console.WriteLine("> " + line);
        try { Execute(line); }
        catch (Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }
    }

    /// <summary>Runs frames of 1/60 s for the given seconds.</summary>
    public static void Run(float seconds)
    {
        for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0 && !s_Quit; i--) Engine.Frame(FrameTime);
    }

    public static void Execute(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "wait": Run(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
            case "tap": Input.Tap(Point(w)); Run(FrameTime); break;
            case "touch": Input.SetTouch(Point(w)); Run(FrameTime); break;
            case "release": Input.Release(); Run(FrameTime); break;
            case "key": Input.PressKey(Enum.Parse<KeyCode>(w[1], true)); Run(FrameTime); break;
            case "click": Click(w[1]); Run(FrameTime); break;
            case "debug": Debug(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null); Run(FrameTime); break;
            case "screen": Console.Write(Screen()); break;
            case "pause": Engine.SendToAll("OnApplicationFocus", false); Engine.SendToAll("OnApplicationPause", true); break;
            case "resume": Engine.SendToAll("OnApplicationPause", false); Engine.SendToAll("OnApplicationFocus", true); break;
            case "quit": Application.Quit(); break;
            default: throw new ArgumentException("unknown command: " + w[0]);
        }
    }

    static Vector2 Point(string[] w) { return new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)); }

    /// <summary>
    /// Presses the active, interactable Button on the GameObject of that name (a shop tile goes by its skin's name), as a tap
    /// on it would; NAME#K takes the K-th of several.
    /// </summary>
    public static void Click(string name)
    {
        string[] parts = name.Split('#');
        Button[] found = All<Button>().Where(b => b.interactable && (b.gameObject.name == parts[0] || b.GetComponent<SkinView>()?.m_DataName == parts[0])).ToArray();
        int k = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        if (k >= found.Length || !EventSystem.Press(found[k])) throw new ArgumentException("no active, interactable button named " + name);
    }

    /// <summary>The debug panel: sets an SROptions property or calls an SROptions method.</summary>
    public static void Debug(string member, string value)
    {
        SROptions options = SROptions.Current;
        PropertyInfo p = typeof(SROptions).GetProperty(member);
        if (p != null)
        {
            if (value != null) p.SetValue(options, p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, value, true) : Convert.ChangeType(value, p.PropertyType, CultureInfo.InvariantCulture));
            Console.WriteLine(member + " = " + p.GetValue(options));
            return;
        }
        MethodInfo m = typeof(SROptions).GetMethod(member);
        if (m == null) throw new MissingMemberException("SROptions", member);
        m.Invoke(options, null);
    }

    /// <summary>What a player sees: the mode, the score, each active Text in hierarchy order and the active Buttons.</summary>
    public static string Screen()
    {
        var s = new System.Text.StringBuilder();
        GameManager gm = GameManager.Instance;
        s.AppendLine("mode: " + gm.currentMode + ", score: " + Serializer.Get(gm, "m_Score"));
        foreach (Text t in All<Text>().Where(t => !string.IsNullOrEmpty(t.text))) s.AppendLine("  " + t.gameObject.name + ": " + t.text.Replace("\n", " / "));
        s.AppendLine("buttons: " + string.Join(", ", All<Button>().Where(b => b.interactable).Select(b => b.GetComponent<SkinView>()?.m_DataName ?? b.gameObject.name)));
        return s.ToString();
    }

    /// <summary>The enabled components of that kind on the screen: on the canvas, inside the screen's bounds.</summary>
    static IEnumerable<T> All<T>() where T : Behaviour
    {
        var bounds = new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height);
        return Engine.Roots.Where(g => g.activeInHierarchy && g.name == "Canvas").SelectMany(g => g.GetComponentsInChildren<T>())
            .Where(c => c.enabled && bounds.Contains(c.transform.position));
    }
}
