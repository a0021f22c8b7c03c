/*
 * Turns a script of typed lines into play on the in-process engine. Start resets the engine, sets
 * the save file and random seed, and launches the loading curtain, whose middle action builds the
 * game scene. Execute strips a trailing comment, echoes the line and hands it to Wait, a key
 * press, a focus change, Screen, Serve or, for any other first word, Click. Time only advances
 * through EngineLoop.Step in 1/60 s frames. Click and Screen share the OnScreen rule, so touches
 * and the printout both ignore what stands off screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: starts the loader, runs the frames at 60 a second and turns typed lines into
/// the player's touches, keys and focus changes (shared/DESIGN.md, "The host's typed lines").
/// </summary>
public static class GameHost
{
    /// <summary>
    /// One frame at 60 a second, about 0.0167 s; Wait rounds its seconds to a whole number of
    /// these.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    /// <summary>
    /// A fresh engine, the save file (null keeps the data in memory) and the loading curtain,
    /// launched as the game's loader does, with loading the game scene as its middle action.
    /// </summary>
    public static void Start(string saveFile, int? seed)
    {
        EngineLoop.Reset();
        if (saveFile != null)
        {
            EngineLoop.UsePrefsFile(saveFile);
        }
        // Without a seed the tick count is used, so runs differ; with --seed, Unity's random draws
        // repeat from run to run.
        UnityEngine.Random.InitState(seed ?? Environment.TickCount);
        // The loading scene is built first, and its curtain is given the game-scene load as the
        // action it runs partway through.
        Curtain curtain = Scene.LoadLoadingScene();
        curtain.Launch(() =>
        {
            Scene.LoadGameScene();
            Console.WriteLine("[host] game scene loaded");
            Curtain.finished = true;
        });
        // Marks the curtain as launched, so that Wait can log, once, the frame on which it goes
        // away.
        loading = true;
    }

    /// <summary>
    /// True from Start until the first frame after which Curtain.instance is null; only Wait reads
    /// and clears it.
    /// </summary>
    static bool loading;

    public static void Wait(float seconds)
    {
        // Seconds become whole frames by rounding: 1.5 s gives 90 frames, while 0.005 s gives 0
        // and runs nothing.
        int frames = Mathf.RoundToInt(seconds / FrameTime);
        for (int i = 0; i < frames; i++)
        {
            EngineLoop.Step(FrameTime);
            // Checked after every frame, so the finished line appears once and in order with that
            // frame's own output.
            if (loading && Curtain.instance == null)
            {
                loading = false;
                Console.WriteLine("[host] loading curtain finished");
            }
        }
    }

    public static void Execute(string line)
    {
        // A '#' starts a comment only at the line's start or after whitespace, so 'wait 2 #
        // settle' runs 'wait 2 ' while a '#' stuck to a word, as in 'Type#2.Method', stays part of
        // it.
        int hash = line.IndexOf('#');
        string text = (hash == 0 || (hash > 0 && char.IsWhiteSpace(line[hash - 1]))) ? line.Substring(0, hash) : line;
        // Null separators split on any whitespace; blank and comment-only lines stop here without
        // an echo.
        string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        Console.WriteLine("> " + text.Trim());
        try
        {
            switch (words[0])
            {
                case "wait":
                    // The invariant culture makes '0.5' read the same whatever the machine's
                    // locale.
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "key":
                    // Key names match KeyCode ignoring case, so 'escape' finds Escape; one frame
                    // is then stepped.
                    EngineLoop.PressKey(Enum.Parse<KeyCode>(words[1], true));
                    EngineLoop.Step(FrameTime);
                    break;
                case "focus":
                    // Any second word other than 'on' means focus off.
                    EngineLoop.Focus(words[1] == "on");
                    EngineLoop.Step(FrameTime);
                    break;
                case "screen":
                    Console.Write(Screen());
                    break;
                case "serve":
                    Serve(words.Skip(1).ToArray());
                    break;
                default:
                    // Any other first word is taken as a button target, with the second word, if
                    // there is one, as its argument.
                    Click(words[0], words.Length > 1 ? words[1] : null);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
        {
            Console.WriteLine("[error] can't read '" + text.Trim() + "': " + e.Message);
        }
    }

    /// <summary>
    /// `Type.Method [arg]` or `Type#N.Method [arg]`: a touch on that button, which reaches the game
    /// only while its event system is active.
    /// </summary>
    public static void Click(string target, string arg)
    {
        // The last dot splits type from method, so 'A.B.Press' means type 'A.B' and method
        // 'Press'; no dot, or a leading dot, is refused.
        int dot = target.LastIndexOf('.');
        if (dot <= 0)
        {
            Console.WriteLine("[error] unknown line: " + target);
            return;
        }
        string typeName = target.Substring(0, dot);
        string methodName = target.Substring(dot + 1);
        int n = 0;
        // '#N' picks the match at index N, counting from 0; without it the first match is used.
        int sharp = typeName.IndexOf('#');
        if (sharp >= 0)
        {
            n = int.Parse(typeName.Substring(sharp + 1));
            typeName = typeName.Substring(0, sharp);
        }
        // Only types in the game's own assembly are found, and only by their full name.
        Type type = typeof(GameControl).Assembly.GetType(typeName);
        if (type == null)
        {
            Console.WriteLine("[error] no such type: " + typeName);
            return;
        }
        // Touches are dropped until the game's EventSystem object is active, and the scene loads
        // it inactive.
        if (GameControl.instance == null || !GameControl.instance.eventSystem.activeSelf)
        {
            Console.WriteLine("[input] touch ignored: the game takes no input yet");
            return;
        }
        // Candidates are every MonoBehaviour of the type or a subtype on objects that are active
        // in the hierarchy and on screen, in EngineLoop.SceneObjects order; N indexes this list.
        List<Component> found = EngineLoop.SceneObjects
            .Where(go => go.activeInHierarchy && OnScreen(go.transform))
            .SelectMany(go => go.GetComponents<MonoBehaviour>())
            .Where(c => type.IsInstanceOfType(c))
            .Cast<Component>()
            .ToList();
        if (n >= found.Count)
        {
            Console.WriteLine("[error] no active " + typeName + (n > 0 ? " #" + n : string.Empty) + " on screen");
            return;
        }
        // The first public instance method of that name that fits the argument count: with no
        // argument it may have no required parameters; with one it needs at least one parameter
        // and at most one required. For arg '5', (int id) fits and (int a, int b) does not.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == methodName)
            .Where(m => m.GetParameters().Count(p => !p.IsOptional) <= (arg == null ? 0 : 1) && m.GetParameters().Length >= (arg == null ? 0 : 1))
            .FirstOrDefault();
        if (method == null)
        {
            Console.WriteLine("[error] " + typeName + " has no button " + methodName + (arg == null ? string.Empty : " taking " + arg));
            return;
        }
        // The argument fills the first parameter, converted to its type; every other parameter
        // takes its declared default.
        object[] values = method.GetParameters()
            .Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.DefaultValue)
            .ToArray();
        try
        {
            object result = method.Invoke(found[n], values);
            if (method.ReturnType != typeof(void))
            {
                Console.WriteLine("[input] " + target + " -> " + result);
            }
        }
        catch (TargetInvocationException e)
        {
            // Invoke wraps the button's own exception, so the inner one is printed and the host
            // keeps running.
            Console.WriteLine("[exception] " + e.InnerException);
        }
    }

    /// <summary>
    /// A touch reaches only what is on screen: not parked off screen, not on a panel slid away
    /// (a sliding strip itself may stand off screen while the panel it slid in is on it).
    /// </summary>
    static bool OnScreen(Transform t)
    {
        // The node and each ancestor must stand strictly inside ±6 by ±12 in world position, and
        // strips are skipped themselves but not their children. With the Panels strip at x 20, the
        // Skins panel at local x -20 stands at world x 0 and passes.
        for (; t != null; t = t.parent)
        {
            if (!Scene.IsStrip(t) && (Mathf.Abs(t.position.x) >= Scene.ScreenHalfWidth || Mathf.Abs(t.position.y) >= Scene.ScreenHalfHeight))
            {
                return false;
            }
        }
        return true;
    }

    static object Convert(string value, Type type)
    {
        // Enums parse by name or number, ignoring case; other types go through ChangeType with the
        // invariant culture, so '2.5' gives 2.5 for a float parameter.
        if (type.IsEnum)
        {
            return Enum.Parse(type, value, true);
        }
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// `serve burger 6 4 7 shake 0 2 extra 1 sirup 0 topping 0 fire`: the order the player made in
    /// the kitchen, handed to the current client.
    /// </summary>
    public static void Serve(string[] words)
    {
        // With 'burger 6 4 7 shake 0 2 extra 1', burguerSequence becomes 6, 4, 7, color1 0, color2
        // 2 and extraAdded 1, and the other fields keep the Order's defaults.
        Cooking.Order order = new Cooking.Order();
        // The last keyword seen; numbers are filed under it until the next keyword.
        string part = null;
        // Counts shake numbers: the first four fill color1 to color4, and later ones overwrite
        // color4.
        int colors = 0;
        foreach (string word in words)
        {
            if (word == "burger" || word == "shake" || word == "extra" || word == "sirup" || word == "topping")
            {
                part = word;
                continue;
            }
            if (word == "fire")
            {
                order.onFire = true;
                order.onFireFinished = true;
                continue;
            }
            // A word that is not a number throws FormatException, which Execute reports before
            // anything is served.
            int value = int.Parse(word);
            switch (part)
            {
                case "burger": order.burguerSequence.Add(value); break;
                case "shake":
                    if (colors == 0) order.color1 = value;
                    else if (colors == 1) order.color2 = value;
                    else if (colors == 2) order.color3 = value;
                    else order.color4 = value;
                    colors++;
                    break;
                case "extra": order.extraAdded = value; break;
                case "sirup": order.siropeAdded = value; break;
                case "topping": order.toppingAdded = value; break;
                default: throw new FormatException("say burger, shake, extra, sirup, topping or fire first");
            }
        }
        // A missing Cooking and a false result from Cooking.Serve print the same message.
        if (Cooking.instance == null || !Cooking.instance.Serve(order))
        {
            Console.WriteLine("[serve] no client is waiting");
        }
        else
        {
            Console.WriteLine("[serve] served: tips " + GameControl.instance.puntuacionText.text + ", " + GameControl.instance.timeAddedText.text);
        }
    }

    /// <summary>
    /// What the player sees: the texts, bars and badges of every object on screen (not parked off
    /// screen, not hidden), the cooks standing there, and which panel and popups are open.
    /// </summary>
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("--- screen ---");
        if (GameControl.instance != null)
        {
            // The open panel, named through Scene.PanelName, is printed only in the main status.
            sb.AppendLine("status: " + GameControl.instance.status + (GameControl.instance.status == GameControl.GameStatus.main ? ", panel: " + Scene.PanelName(GameControl.activePanel) : string.Empty));
        }
        foreach (GameObject go in EngineLoop.SceneObjects.Where(g => g.transform.parent == null).ToList())
        {
            Walk(go.transform, sb, 0);
        }
        sb.AppendLine("--------------");
        return sb.ToString();
    }

    static void Walk(Transform t, StringBuilder sb, int depth)
    {
        GameObject go = t.gameObject;
        // An inactive or off-screen object hides its whole subtree, because its children are never
        // visited.
        if (!go.activeSelf || !OnScreen(t))
        {
            return;
        }
        string indent = new string(' ', depth * 2);
        // Objects named ...Popup or ...Panel print as bracketed headers, and their children indent
        // two spaces deeper.
        if (go.name.EndsWith("Popup") || go.name.EndsWith("Panel"))
        {
            sb.AppendLine(indent + "[" + go.name + "]");
        }
        Text text = go.GetComponent<Text>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
        {
            // Line breaks become ' | ' so each text stays on one line; a red colour adds '(red)'.
            sb.AppendLine(indent + go.name + ": " + text.text.Replace("\n", " | ") + (text.color == Color.red ? "  (red)" : string.Empty));
        }
        Image image = go.GetComponent<Image>();
        if (image != null && image.enabled && Scene.IsBar(go))
        {
            // Bars print their fill rounded to a percentage: 0.456 prints 46%.
            sb.AppendLine(indent + go.name + ": " + Mathf.RoundToInt(image.fillAmount * 100) + "%");
        }
        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        if ((image != null && image.enabled || sprite != null && sprite.enabled) && Scene.IsBadge(go))
        {
            // 'Claimed:' prints as 'Claimed: on', 'Music: on' prints as named, and
            // 'StoreNotification' prints as 'StoreNotification: on'.
            sb.AppendLine(indent + go.name + (go.name.EndsWith(":") ? " on" : go.name.Contains(":") ? string.Empty : ": on"));
        }
        string figure = Scene.Describe(go);
        if (figure != null)
        {
            sb.AppendLine(indent + figure);
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Walk(t.GetChild(i), sb, go.name.EndsWith("Popup") || go.name.EndsWith("Panel") ? depth + 1 : depth);
        }
    }
}
