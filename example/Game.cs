// The host's part: loads a scene, runs the player loop and turns typed commands into the user's
// input, a button's OnClick or an animation clip's event.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Game
{
    public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>
        { ["Main"] = Scenes.BuildMain, ["Screenshots"] = Scenes.BuildScreenshots };

    public Game(string scene, int? seed, string prefsFile)
    {
        foreach (KeyValuePair<string, Action> builder in SceneBuilders) EngineHost.RegisterScene(builder.Key, builder.Value);
        PlayerPrefs.File = prefsFile;
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        EngineHost.Launch(scene);
        EngineHost.Step();
    }

    /// <summary>Runs one command line: tap, call, key, wait, show, pause, resume or quit.</summary>
    public void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1].Trim() : null;
        switch (words.Length == 0 ? "" : words[0])
        {
            case "": break;
            case "tap":
                EngineHost.PressMouse();
                EngineHost.Run(0.5f);
                break;
            case "call": Call(arg); break;
            case "key":
                if (Enum.TryParse(arg, out KeyCode key) && Enum.IsDefined(key)) EngineHost.PressKey(key);
                else EngineHost.Out.WriteLine("Unknown key: " + arg);
                break;
            case "wait":
                if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) EngineHost.Run(seconds);
                else EngineHost.Out.WriteLine("Not a number: " + arg);
                break;
            case "show": Show(); break;
            case "pause": EngineHost.SendApplicationPause(true); break;
            case "resume": EngineHost.SendApplicationPause(false); break;
            case "quit": EngineHost.SendApplicationQuit(); break;
            default: EngineHost.Out.WriteLine("Unknown command: " + words[0]); break;
        }
    }

    // call Type[@object].Method [argument]: later parameters get their defaults.
    void Call(string spec)
    {
        string[] parts = (spec ?? "").Split(' ', 2);
        int dot = parts[0].LastIndexOf('.');
        string[] target = parts[0].Substring(0, Math.Max(dot, 0)).Split('@');
        string methodName = parts[0].Substring(dot + 1);
        string arg = parts.Length > 1 ? parts[1] : null;
        Type type = target[0] == "" ? null : typeof(GameplayManager).Assembly.GetType(target[0]);
        Component component = type == null ? null : UnityEngine.Object.FindObjectsOfType(type).Cast<Component>()
            .FirstOrDefault(c => target.Length == 1 || c.name == target[1]);
        MethodInfo method = component == null ? null : type.GetMethods()
            .Where(m => m.Name == methodName && m.GetParameters().Length >= (arg == null ? 0 : 1))
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
        if (method == null)
        {
            EngineHost.Out.WriteLine("Nothing to call: " + parts[0]);
            return;
        }
        object[] args;
        try
        {
            args = method.GetParameters().Select((p, i) => i == 0 && arg != null
                ? Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture)
                : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
        {
            EngineHost.Out.WriteLine("Cannot convert to " + method.GetParameters()[0].ParameterType.Name + ": " + arg);
            return;
        }
        try { method.Invoke(component, args); }
        catch (TargetInvocationException e) { EngineHost.Out.WriteLine("Exception: " + e.InnerException.Message); }
        int loads = EngineHost.SceneLoads;
        EngineHost.Step();
        // A scene loaded at the end of that frame starts in the next one.
        if (EngineHost.SceneLoads != loads) EngineHost.Step();
    }

    static bool OnScreen(Transform t)
    {
        for (; t != null; t = t.parent)
            if (t is RectTransform r && r.offsetMax.x <= -3000f) return false;
        return true;
    }

    /// <summary>The panels on screen, each Text shown, the progress bar, the stair index and the saved prefs,
    /// each as far as the scene has it.</summary>
    void Show()
    {
        UIManager ui = UIManager.Instance;
        if (ui != null) EngineHost.Out.WriteLine("Panels: " + string.Join(", ", ui.listOfPanels
            .Where(p => p.panel.activeInHierarchy && OnScreen(p.panel.transform)).Select(p => p.key)));
        foreach (Text text in UnityEngine.Object.FindObjectsOfType(typeof(Text)).Cast<Text>())
            if (OnScreen(text.transform)) EngineHost.Out.WriteLine(text.name + ": " + text.text);
        if (ui != null) EngineHost.Out.WriteLine("Progress: " + ((Image)Scenes.FieldOf(ui, "imgBar").GetValue(ui))
            .fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        if (BaseController.Instance != null) EngineHost.Out.WriteLine("Stair: " + BaseController.Instance.GetCurrentIndex());
        EngineHost.Out.WriteLine("Prefs: " + string.Join(", ", PlayerPrefs.All.Select(p => p.Key + "=" + p.Value)));
    }
}
