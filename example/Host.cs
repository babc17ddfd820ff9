/*
 * Turns text command lines into the actions a player or the engine would take on a loaded scene.
 * Execute splits a line into words with Split and hands them to Run. Run handles the input and
 * listing commands directly. For the other commands it first resolves a named object, through
 * FindTouchable for collide and trigger and through Find for the rest. Get and Set walk a dotted
 * COMPONENT.MEMBER path with Member, reaching fields and properties at any access level, and Show
 * formats what Get returns. Malformed arguments surface as exceptions that Execute turns into a
 * "cannot read" line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The typed commands: what a player's keys and mouse, the buttons, the animation events and the
/// physics and camera of the engine would do.
/// </summary>
public static class Host
{
    public static void Start(string scene)
    {
        Engine.LoadScene(scene);
    }

    /// <summary>Finds an object of the scene by name, active ones first.</summary>
    public static GameObject Find(string name)
    {
        // Collects every match so that an inactive object is still returned when no active one
        // shares the name; with no match at all the result is null.
        var all = Engine.SceneObjects().Where(g => g.name == name).ToList();
        return all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
    }

    /// <summary>
    /// For the physics commands: the run's dinosaur before its preview copies, then an active object
    /// with an enabled collider before others of the same name (a pickup before its screen icon).
    /// </summary>
    static GameObject FindTouchable(string name)
    {
        // GameManager.instance and the dinosaur are tested with Unity's object truth check, so a
        // missing or destroyed one falls through to the scene search.
        GameObject dino = GameManager.instance ? GameManager.instance.mCurrentDinoGO : null;
        if (dino && dino.name == name) return dino;
        // The last fallback, Find, can still return an object without a usable collider; Run then
        // learns from the false result of Engine.Collide or Engine.Trigger and prints a skip
        // message.
        return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy && g.collider && g.collider.enabled) ?? Find(name);
    }

    /// <summary>
    /// Splits on whitespace outside double quotes; a quote only toggles the quoted state and is
    /// dropped, so call "Game Manager" Reset gives three words: call, Game Manager and Reset. An
    /// empty pair of quotes adds no word, and an unclosed quote keeps the rest of the line as one
    /// word.
    /// </summary>
    static List<string> Split(string line)
    {
        var words = new List<string>();
        bool quoted = false;
        var word = new System.Text.StringBuilder();
        // The appended space flushes the last word, so no separate step is needed after the loop.
        foreach (char ch in line + " ")
        {
            if (ch == '"') { quoted = !quoted; continue; }
            if (char.IsWhiteSpace(ch) && !quoted)
            {
                if (word.Length > 0) words.Add(word.ToString());
                word.Clear();
            }
            else word.Append(ch);
        }
        return words;
    }

    /// <summary>
    /// Parses with the invariant culture, so 1.5 reads the same under any machine locale; bad text
    /// throws FormatException, which Execute reports.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static void Execute(string line)
    {
        List<string> w = Split(line);
        // Blank lines and lines whose first word starts with # are ignored, so command scripts can
        // carry comments.
        if (w.Count == 0 || w[0].StartsWith("#")) return;
        // Only the listed exception types are reported, and the command is then dropped. A missing
        // word throws ArgumentOutOfRangeException from the list indexer, an unknown key name
        // throws ArgumentException from Enum.Parse, and bad true/false text throws
        // FormatException. Other exceptions propagate to the caller.
        try
        {
            Run(w);
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
        {
            Console.WriteLine("cannot read: " + line + " (" + e.Message + ")");
        }
    }

    static void Run(List<string> w)
    {
        // Commands in this first switch need no scene object and return before any name lookup.
        switch (w[0])
        {
            case "wait":
                Engine.Run(Number(w[1]));
                return;
            case "press":
                Input.Press(Key(w[1]));
                Engine.Step();
                return;
            case "hold":
                // The key stays held while the engine runs for the time given in the third word,
                // and is released afterwards.
                Input.Hold(Key(w[1]), true);
                Engine.Run(Number(w[2]));
                Input.Hold(Key(w[1]), false);
                return;
            case "click":
                Input.Click();
                Engine.Step();
                return;
            case "prefs":
                foreach (var p in PlayerPrefs.All()) Console.WriteLine(p.Key + " = " + p.Value);
                return;
            case "scene":
                Console.WriteLine("scene " + Application.loadedLevelName);
                // Only active roots are listed, and Print also skips inactive children below them.
                foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.activeSelf))
                    Print(root.transform, 1);
                return;
        }
        // The check comes before the lookup so that an unknown command is reported as such, not as
        // a missing object.
        if (!new[] { "call", "visible", "move", "get", "set", "collide", "trigger" }.Contains(w[0]))
        {
            Console.WriteLine("unknown command: " + w[0]);
            return;
        }
        // For collide and trigger, both names go through FindTouchable, which prefers the run's
        // dinosaur and objects with an enabled collider.
        GameObject a = w[0] == "collide" || w[0] == "trigger" ? FindTouchable(w[1]) : Find(w[1]);
        if (a == null)
        {
            Console.WriteLine("no object named " + w[1]);
            return;
        }
        switch (w[0])
        {
            case "call":
                // A fourth word becomes a number, true/false or an object via Argument; without it
                // the method is called with no argument.
                Call(a, w[2], w.Count > 3 ? Argument(w[3]) : null);
                return;
            case "visible":
                // The inView flag is set and the engine steps once, so the change takes effect
                // within this command; an object without a renderer only gets a message.
                if (!a.renderer) Console.WriteLine(w[1] + " has no renderer");
                else { a.renderer.inView = bool.Parse(w[2]); Engine.Step(); }
                return;
            case "move":
                // Sets the world position directly, with nothing from physics in between.
                a.transform.position = new Vector3(Number(w[2]), Number(w[3]), Number(w[4]));
                return;
            case "get":
                Console.WriteLine(w[1] + " " + w[2] + " = " + Show(Get(a, w[2])));
                return;
            case "set":
                Set(a, w[2], w[3]);
                return;
            case "collide":
            case "trigger":
                GameObject b = FindTouchable(w[2]);
                // A false result from Engine.Collide or Engine.Trigger means the contact was
                // declined, and it is reported rather than treated as an error.
                if (b == null) Console.WriteLine("no object named " + w[2]);
                else if (!(w[0] == "collide" ? Engine.Collide(a, b) : Engine.Trigger(a, b)))
                    Console.WriteLine("skipped: a disabled collider or an inactive object takes no " + w[0]);
                return;
        }
    }

    /// <summary>
    /// Matching ignores case, so space and Space give the same KeyCode; an unknown name throws
    /// ArgumentException.
    /// </summary>
    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

    /// <summary>
    /// Tries a number first, then true/false, then an object name, so 1 is always a float and never
    /// an object named 1. An unknown name gives null, which Call treats as no argument.
    /// </summary>
    static object Argument(string s)
    {
        if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
        if (bool.TryParse(s, out bool b)) return b;
        return Find(s);
    }

    /// <summary>What a button or an animation event does: the method on the object's scripts.</summary>
    public static void Call(GameObject target, string method, object arg)
    {
        // Every script on the object that has the method is called, not just the first.
        var scripts = target.GetComponents<MonoBehaviour>().Where(m => Engine.HasMethod(m, method)).ToList();
        if (scripts.Count == 0) Console.WriteLine("no script on " + target.name + " has " + method);
        foreach (MonoBehaviour mb in scripts)
        {
            // With no argument, a script that lacks a form taking none is skipped with a message
            // instead of being called.
            if (arg == null && !Engine.HasMethod(mb, method, 0))
            {
                Console.WriteLine(mb.GetType().Name + "." + method + " needs an argument");
                continue;
            }
            // Each call is wrapped on its own, so an exception in one script is printed and the
            // remaining scripts still run.
            try
            {
                if (arg == null) Engine.Call(mb, method); else Engine.Call(mb, method, arg);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetType().Name + " in " + mb.GetType().Name + "." + method + ": " + e.Message);
            }
        }
    }

    /// <summary>COMPONENT.MEMBER[.MEMBER...]: a field or property, whatever its access.</summary>
    public static object Get(GameObject go, string path)
    {
        string[] parts = path.Split('.');
        // The first segment must equal a component's short type name exactly; with several
        // components of that type, only the first is used.
        object value = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == parts[0]);
        if (value == null) throw new ArgumentException(go.name + " has no " + parts[0]);
        // Example: DinosaurController.mRayPos.localPosition yields the component, then its
        // Transform, then that transform's position. A null met on the way stops the walk and is
        // returned.
        foreach (string member in parts.Skip(1))
        {
            MemberInfo m = Member(value, member);
            value = m is FieldInfo f ? f.GetValue(value) : ((PropertyInfo)m).GetValue(value);
            if (value == null) break;
        }
        return value;
    }

    /// <summary>What the inspector sets: the last member of COMPONENT.MEMBER[.MEMBER...] takes a number, true/false or text.</summary>
    static void Set(GameObject go, string path, string text)
    {
        // Splits at the last dot: the part before it names the owner through Get, and the final
        // segment names the member to write. So set UIManager UIManager.mDelayEndGame 3 writes 3
        // into that field.
        int last = path.LastIndexOf('.');
        if (last < 0) throw new ArgumentException(path + " names no member");
        object owner = Get(go, path.Substring(0, last)) ?? throw new ArgumentException(path.Substring(0, last) + " is null");
        MemberInfo m = Member(owner, path.Substring(last + 1));
        // Convert.ChangeType turns the text into the member's declared type using the invariant
        // culture; text that cannot convert throws FormatException or InvalidCastException, which
        // Execute reports.
        if (m is FieldInfo f) f.SetValue(owner, Convert.ChangeType(text, f.FieldType, CultureInfo.InvariantCulture));
        else ((PropertyInfo)m).SetValue(owner, Convert.ChangeType(text, ((PropertyInfo)m).PropertyType, CultureInfo.InvariantCulture));
    }

    /// <summary>A field or property of the object, in its type or a base type.</summary>
    static MemberInfo Member(object owner, string name)
    {
        // DeclaredOnly together with the loop over BaseType finds private members declared in base
        // classes, which one lookup on the derived type would miss. At each level, a field wins
        // over a property of the same name.
        const BindingFlags any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = owner.GetType(); t != null; t = t.BaseType)
        {
            MemberInfo m = (MemberInfo)t.GetField(name, any) ?? t.GetProperty(name, any);
            if (m != null) return m;
        }
        throw new ArgumentException(owner.GetType().Name + " has no " + name);
    }

    static string Show(object v)
    {
        // A destroyed Unity object is still a reference but tests false, so it also prints as
        // null.
        if (v == null || (v is UnityEngine.Object o && !o)) return "null";
        // Strings are excluded because they are sequences of characters; other sequences print
        // their items recursively, as in [1, 2.5, null].
        if (v is IEnumerable e && !(v is string)) return "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]";
        // Keeps at most three decimals: 1.23456 shows as 1.235 and 2 shows as 2.
        if (v is float f) return f.ToString("0.###", CultureInfo.InvariantCulture);
        Type t = v.GetType();
        // A struct that does not override ToString prints its public fields in braces, each
        // formatted recursively.
        if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(ValueType))
            return "{" + string.Join(", ", t.GetFields().Select(x => x.Name + " = " + Show(x.GetValue(v)))) + "}";
        return Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    static void Print(Transform t, int depth)
    {
        // Indents two spaces per level; Run starts roots at depth 1, so roots are indented two
        // spaces and their children four.
        Console.WriteLine(new string(' ', depth * 2) + t.name);
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Print(t.GetChild(i), depth + 1);
    }
}
