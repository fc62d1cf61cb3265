// Plays the Unity player's part for the game's one scene: builds the scene, then runs the player loop on commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Main reads the arguments, builds the scene once and then passes each input line to Execute.
/// Execute turns a command into changes of Input state and one or more RunFrame calls. Look prints
/// what the player would see. Commands share the static Input state and the scene objects, so each
/// command starts from where the previous one left off.
/// </summary>
public static class Host
{
    /// <summary>
    /// Instance fields of any visibility, so private serialized fields of the controllers can be
    /// read and written.
    /// </summary>
    const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>The scene controllers, one object each, in the order their Starts run.</summary>
    static readonly Type[] Controllers =
    {
        typeof(COSound), typeof(COItemBoard), typeof(LoadManager), typeof(COPanelList), typeof(COMsgbox),
        typeof(COAbyss), typeof(COAbyssRankingList), typeof(CODayNight), typeof(COEndingList), typeof(COEndingTree),
        typeof(COSuperTextBullet), typeof(COEconomyFlowEffect), typeof(COItemPanelEffects), typeof(COBGCongratulation),
        typeof(COBGUnderwater), typeof(COPlayingBack2), typeof(COPlaying_back1), typeof(COTitle), typeof(MainGame),
        typeof(COWeather),
    };

    /// <summary>Controllers whose object another controller holds in a serialized field (the object is named after it).</summary>
    static readonly (Type holder, string field, Type target)[] Links =
    {
        (typeof(COPanelList), "bagCellBoard", typeof(COItemBoard)),
        (typeof(LoadManager), "abyssChooseListPanel", typeof(COAbyss)),
    };

    /// <summary>Serialized lists the scene fills: clips, blank 112x112 textures or plain child objects, one per name.</summary>
    static readonly (Type holder, string field, string[] names)[] Lists =
    {
        (typeof(COSound), "forgeSounds", Names("forge{0}", 1, 16)),
        (typeof(COSound), "systemSounds", Names("system{0}", 1, 17)),
        (typeof(COSound), "storySounds", Names("story{0}", 1, 26)),
        (typeof(COSound), "musics", Names("music{0}", 1, 4)),
        (typeof(LoadManager), "itemTextures", Names("item{0}", 1, 70)),
        (typeof(LoadManager), "abyssHeroPanel", Names("abyssHeroPanel{0}", 1, 2)),
        (typeof(LoadManager), "abyssHeroPic", Names("abyssHeroPic{0}", 1, 5)),
        (typeof(COPanelList), "playingBackLayer_list", Names("playingBackLayer_list[{0}]", 0, 3)),
        (typeof(COPanelList), "avatarList", Names("avatarList[{0}]", 0, 3)),
        (typeof(COPanelList), "SCFightRolePrefab", Names("SCFightRolePrefab[{0}]", 0, 5)),
        (typeof(COPanelList), "SCFightBulletPrefab", Names("SCFightBulletPrefab[{0}]", 0, 2)),
        (typeof(COEndingTree), "bigKnotName", new[] { "Place02", "Place03" }),
    };

    /// <summary>
    /// Formats count consecutive integers starting at first, using the invariant culture. For
    /// example, Names("forge{0}", 1, 16) gives forge1 to forge16, and Names("avatarList[{0}]", 0,
    /// 3) gives avatarList[0] to avatarList[2].
    /// </summary>
    static string[] Names(string format, int first, int count) =>
        Enumerable.Range(first, count).Select(i => string.Format(CultureInfo.InvariantCulture, format, i)).ToArray();

    /// <summary>
    /// Thrown by Frame once the game has asked to quit. It unwinds out of multi-frame commands, and
    /// only Execute catches it, turning it into false.
    /// </summary>
    sealed class QuitSignal : Exception { }

    /// <summary>
    /// Returns 2 for bad arguments and 0 otherwise, including when the game quits or the input
    /// ends.
    /// </summary>
    public static int Main(string[] args)
    {
        // DefaultThreadCurrentCulture covers threads started later and CurrentCulture the running
        // one. Plain int.Parse and float.Parse calls in game code, such as MapDataAbyssHero's,
        // then read "1.5" the same on every machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        // Without --prefs, every run shares one prefs file in the temp folder, so saved values
        // carry over between runs.
        string file = null, prefs = Path.Combine(Path.GetTempPath(), "game-playerprefs.txt"), data = null;
        int seed = 1;
        try
        {
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    // args[++i] takes the next word. If a flag is last, the
                    // IndexOutOfRangeException is caught below and reported with the usage line.
                    case "--prefs": prefs = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--seed": seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    default:
                        // Only one positional FILE is allowed. A second one, or any unknown flag
                        // starting with --, is an error.
                        if (args[i].StartsWith("--", StringComparison.Ordinal) || file != null) throw new ArgumentException("unknown argument " + args[i]);
                        file = args[i];
                        break;
                }
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
        {
            Console.Error.WriteLine("host: " + e.Message + "\nusage: Host [FILE] [--prefs PATH] [--data DIR] [--seed N]");
            return 2;
        }

        PlayerPrefs.FilePath = prefs;
        if (data != null) Application.SetDataPath(data);
        // Seeded before any frame runs, so the same seed gives the game the same random sequence.
        UnityEngine.Random.InitState(seed);
        BuildScene();

        using TextReader input = file != null ? new StreamReader(file) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
            if (!Execute(line, Console.Out)) break;
        return 0;
    }

    /// <summary>Creates the scene's objects; no frame runs yet.</summary>
    public static void BuildScene()
    {
        // One component per controller type, looked up by type in the steps below.
        var scene = new Dictionary<Type, Component>();
        foreach (var type in Controllers)
        {
            // FirstOrDefault on the tuple array yields a default tuple whose field is null when
            // the type is no link target, so ?? falls back to the type name. COItemBoard's object
            // is therefore named bagCellBoard.
            string name = Links.FirstOrDefault(l => l.target == type).field ?? type.Name;
            scene[type] = new GameObject(name).AddComponent(type);
        }

        // The engine filled the link fields with stand-ins: point them at the controllers' objects.
        foreach (var (holder, field, target) in Links)
        {
            var f = holder.GetField(field, AnyField);
            // The object the field held is destroyed before the field is pointed at the
            // controller's object.
            Object.Destroy((GameObject)f.GetValue(scene[holder]));
            f.SetValue(scene[holder], scene[target].gameObject);
        }

        // COItemBoard.Start instantiates the 16 icons; the real scene holds none beforehand.
        var board = (COItemBoard)scene[typeof(COItemBoard)];
        // Only the slots' contents are emptied. The array keeps its length, so COItemBoard still
        // has its 16 places to fill.
        for (int i = 0; i < board.itemIconUnitList.Length; i++)
        {
            if (board.itemIconUnitList[i] != null) Object.Destroy(board.itemIconUnitList[i].gameObject);
            board.itemIconUnitList[i] = null;
        }

        // A release build: the inner-version marker is inactive.
        ((GameObject)typeof(LoadManager).GetField("innerVersionStr", AnyField).GetValue(scene[typeof(LoadManager)])).SetActive(false);

        // Each named entry is appended to the existing list. What is added follows from the list's
        // element type, so a list of any other type gets child GameObjects under the holder's
        // object.
        foreach (var (holder, field, names) in Lists)
        {
            var c = scene[holder];
            var list = (IList)holder.GetField(field, AnyField).GetValue(c);
            // This assumes the field is a generic List<T>. A plain array would fail both here and
            // at Add.
            Type element = list.GetType().GetGenericArguments()[0];
            foreach (string name in names)
            {
                // Clips under musics are 60 seconds long and all others 1 second.
                if (element == typeof(AudioClip)) list.Add(new AudioClip(name, field == "musics" ? 60f : 1f));
                else if (element == typeof(Texture2D)) list.Add(new Texture2D(112, 112) { name = name });
                else
                {
                    var go = new GameObject(name);
                    go.transform.parent = c.transform;
                    list.Add(go);
                }
            }
        }
    }

    /// <summary>
    /// One 1/60 s frame. Quit is checked only after the frame completes.
    /// </summary>
    static void Frame()
    {
        PlayerLoop.RunFrame();
        if (Application.isQuitRequested) throw new QuitSignal();
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Frame();
    }

    /// <summary>
    /// Parses with the invariant culture and accepts exponents, so "1e2" gives 100.
    /// </summary>
    static float F(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

    /// <summary>Runs one command line; false when the host should stop (quit, or the game quit).</summary>
    public static bool Execute(string line, TextWriter output)
    {
        // '#' starts a comment at the line start or after a space (TYPE#N keeps its '#').
        for (int i = 0; i < line.Length; i++)
            if (line[i] == '#' && (i == 0 || char.IsWhiteSpace(line[i - 1]))) { line = line.Substring(0, i); break; }
        line = line.Trim();
        if (line.Length == 0) return true;
        // A null separator array splits on any whitespace, and empty entries are dropped, so
        // repeated spaces are harmless.
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w[0])
            {
                case "wait":
                    // Converts seconds to frames at 60 per second, rounding halves away from zero.
                    // "wait 0.5" runs 30 frames, "wait 0.025" (1.5) runs 2, and zero or a negative
                    // value runs none.
                    Frames((int)Math.Round(F(w[1]) * 60, MidpointRounding.AwayFromZero));
                    break;
                case "call":
                    // The method runs outside a frame, and then one frame runs so the effects it
                    // triggered are processed.
                    Call(w[1], RestAfter(line, 2));
                    Frame();
                    break;
                case "tap":
                    // The optional fourth word is the mouse button, 0 by default. The button is
                    // held for one frame and released in the next, two frames in all.
                    int button = w.Length > 3 ? int.Parse(w[3], CultureInfo.InvariantCulture) : 0;
                    Input.SetMousePosition(new Vector3(F(w[1]), F(w[2]), 0));
                    Input.SetMouseButton(button, true);
                    Frame();
                    Input.SetMouseButton(button, false);
                    Frame();
                    break;
                case "drag":
                    // A press frame, 30 frames moving in equal steps, then a release frame: 32
                    // frames. From (0,0) to (300,0), step k puts the mouse at x = 10k, reaching
                    // 300 at k = 30.
                    Vector3 from = new Vector3(F(w[1]), F(w[2]), 0), to = new Vector3(F(w[3]), F(w[4]), 0);
                    Input.SetMousePosition(from);
                    Input.SetMouseButton(0, true);
                    Frame();
                    for (int k = 1; k <= 30; k++)
                    {
                        Input.SetMousePosition(Vector3.Lerp(from, to, k / 30f));
                        Frame();
                    }
                    Input.SetMouseButton(0, false);
                    Frame();
                    break;
                case "key":
                    // An unknown or wrongly cased key name throws ArgumentException, which is
                    // reported below.
                    var key = Enum.Parse<KeyCode>(w[1]);
                    Input.SetKey(key, true);
                    Frame();
                    Input.SetKey(key, false);
                    Frame();
                    break;
                case "pinch":
                    // Two touches pulled from distance d1 to d2 over 30 moved frames, after one
                    // began frame, and then removed, 32 frames in all. From 100 to 400, step k is
                    // 100 + 10k.
                    float d1 = F(w[1]), d2 = F(w[2]);
                    Pinch(d1, TouchPhase.Began);
                    Frame();
                    for (int k = 1; k <= 30; k++)
                    {
                        Pinch(d1 + (d2 - d1) * k / 30f, TouchPhase.Moved);
                        Frame();
                    }
                    Input.SetTouches(new Touch[0]);
                    Frame();
                    break;
                case "type":
                    // Everything after the object name is passed verbatim, spaces included. A
                    // missing text becomes empty in TypeInto.
                    TypeInto(w[1], RestAfter(line, 2));
                    break;
                case "look":
                    Look(output);
                    break;
                case "quit":
                    // Stops without running a frame.
                    return false;
                default:
                    // An unknown command is reported, and the host keeps reading lines.
                    Console.Error.WriteLine("host: unknown command: " + line);
                    break;
            }
        }
        catch (QuitSignal) { return false; }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is OverflowException || e is HostError)
        {
            // An IndexOutOfRangeException here comes from reading w[k] past the words given, so it
            // is reported as a missing argument. An error ends only the current command.
            Console.Error.WriteLine("host: " + line + ": " + (e is IndexOutOfRangeException ? "missing argument" : e.Message));
        }
        return true;
    }

    /// <summary>
    /// An error in a command's own checks. Its message is printed and the host goes on.
    /// </summary>
    sealed class HostError : Exception { public HostError(string message) : base(message) { } }

    /// <summary>The line after its first n words, or null.</summary>
    static string RestAfter(string line, int n)
    {
        // Skips n words, each with the whitespace before it. For "call COTitle.Show  a b" with n =
        // 2, i stops after "COTitle.Show" and the result is "a b". With nothing left it returns
        // null, so Call looks for a method that needs no argument.
        int i = 0;
        for (int word = 0; word < n; word++)
        {
            while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
            while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
        }
        string rest = line.Substring(i).Trim();
        return rest.Length > 0 ? rest : null;
    }

    /// <summary>
    /// The touches sit on the horizontal line y = 480, centred on x = 270. Distance 100 puts them
    /// at x = 220 and x = 320.
    /// </summary>
    static void Pinch(float distance, TouchPhase phase)
    {
        Input.SetTouches(new[]
        {
            new Touch { fingerId = 0, position = new Vector2(270 - distance / 2, 480), phase = phase },
            new Touch { fingerId = 1, position = new Vector2(270 + distance / 2, 480), phase = phase },
        });
    }

    /// <summary>call TYPE[#N].METHOD [ARG]: a public instance method of the Nth live TYPE, as a scene button calls it.</summary>
    static void Call(string target, string arg)
    {
        // The last dot splits off the method, so a type name containing dots stays whole.
        // "COMsgbox#2.Show" gives type COMsgbox, instance 2 and method Show.
        int dot = target.LastIndexOf('.');
        if (dot < 0) throw new HostError("expected TYPE[#N].METHOD");
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        int n = 1, hash = typeName.IndexOf('#');
        if (hash >= 0)
        {
            n = int.Parse(typeName.Substring(hash + 1), CultureInfo.InvariantCulture);
            typeName = typeName.Substring(0, hash);
        }
        // Looks only in the assembly that holds COPanelList, by full type name.
        Type type = typeof(COPanelList).Assembly.GetType(typeName);
        if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new HostError("no component type " + typeName);
        // The search includes inactive objects, and #N counts 1-based in the order
        // FindObjectsOfType returns.
        var found = Object.FindObjectsOfType(type, true);
        if (n < 1 || n > found.Length) throw new HostError("no live " + typeName + " #" + n);

        // With an argument, the method must take at least one parameter, and all after the first
        // must be optional. Without one, every parameter must be optional. Among several
        // overloads, the first in reflection order wins.
        MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.Name == methodName)
            .FirstOrDefault(m => arg != null
                ? m.GetParameters().Length >= 1 && m.GetParameters().Skip(1).All(p => p.HasDefaultValue)
                : m.GetParameters().All(p => p.HasDefaultValue));
        if (method == null) throw new HostError("no public method " + typeName + "." + methodName + (arg != null ? " taking an argument" : " without arguments"));

        var parameters = method.GetParameters();
        var args = new object[parameters.Length];
        // Every slot starts at its default, and only the first is then replaced by the given
        // argument.
        for (int i = 0; i < args.Length; i++) args[i] = parameters[i].DefaultValue;
        if (arg != null)
        {
            Type pt = parameters[0].ParameterType;
            // Only string, int and float first parameters can be passed. Any other type is refused
            // before the method runs.
            args[0] = pt == typeof(string) ? arg
                : pt == typeof(int) ? (object)int.Parse(arg, CultureInfo.InvariantCulture)
                : pt == typeof(float) ? (object)F(arg)
                : throw new HostError("cannot pass an argument of type " + pt.Name);
        }
        // DoNotWrapExceptions lets the game's exception arrive itself, not inside a
        // TargetInvocationException.
        try { method.Invoke(found[n - 1], BindingFlags.DoNotWrapExceptions, null, args, null); }
        catch (Exception e) when (e is not HostError)
        {
            // The game's own error, as Unity's console shows it; the frame still runs.
            string text = e.ToString();
            // Drops the trace from the first reflection frame on, so only frames inside the game
            // are printed.
            int cut = text.IndexOf("   at System.Reflection.", StringComparison.Ordinal);
            Console.Error.WriteLine(cut > 0 ? text.Substring(0, cut).TrimEnd() : text);
        }
    }

    /// <summary>
    /// An InputField on an object with that exact name is tried first, then any object of that name
    /// and its InputField. Inactive objects count in both searches.
    /// </summary>
    static void TypeInto(string name, string text)
    {
        var field = Object.FindObjectsOfType<InputField>(true).FirstOrDefault(f => f.gameObject.name == name);
        if (field == null)
        {
            var go = Object.FindObjectsOfType<GameObject>(true).FirstOrDefault(g => g.name == name);
            if (go == null) throw new HostError("no object named " + name);
            field = go.GetComponent<InputField>();
        }
        field.text = text ?? "";
    }

    /// <summary>
    /// "\r\n" is replaced first so it becomes one \n, not two. Each printed item then stays on a
    /// single output line.
    /// </summary>
    static string OneLine(string s) => s.Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");

    /// <summary>
    /// Writes one state line, the text of active non-empty Text components, the GUI labels of the
    /// last frame and each playing AudioSource with its volume to two decimals, such as "sound
    /// music1 0.50". It then flushes, so a reader piping the output sees the lines at once.
    /// </summary>
    static void Look(TextWriter output)
    {
        output.WriteLine("state " + GameStatus.CurrentSceneState + " " + GameStatus.CurrentPlayMode);
        foreach (var t in Object.FindObjectsOfType<Text>(false))
            if (!string.IsNullOrEmpty(t.text)) output.WriteLine("text " + t.gameObject.name + ": " + OneLine(t.text));
        foreach (var label in GUI.labels) output.WriteLine("gui " + OneLine(label ?? ""));
        foreach (var s in Object.FindObjectsOfType<AudioSource>(false))
            if (s.isPlaying) output.WriteLine("sound " + s.clip.name + " " + s.volume.ToString("0.00", CultureInfo.InvariantCulture));
        output.Flush();
    }
}
