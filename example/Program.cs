// The start: builds the scene, runs its first frame, then reads one command a line from standard
// input (see README): button presses, inspector values, taps, waits, pause/resume, show, quit.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each command that changes the game is followed by one step of this length, so Update methods
    /// and coroutines act on it before the next line is read.
    /// </summary>
    const float frame = 1 / 30f;

    public static void Main()
    {
        Scene.Build();
        Engine.Frame(frame);
        string line;
        // The loop stops at end of input or when Run returns false on quit. RemoveEmptyEntries
        // turns repeated spaces into nothing, and a blank line into an empty array, which Run
        // skips.
        while ((line = Console.ReadLine()) != null && Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries))) { }
    }

    /// <summary>Runs one command; false on quit.</summary>
    public static bool Run(string[] words)
    {
        // Blank lines and lines starting with # do nothing and advance no frame.
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        try
        {
            switch (words[0])
            {
                case "quit": return false;
                // wait, pause, resume and show return here and skip the single step at the end;
                // resume steps one frame itself. A missing argument, as in a bare "wait", throws,
                // and the catch below prints it.
                case "wait": Engine.Run(float.Parse(words[1]), frame); return true;
                case "pause": Engine.Pause(true); return true;
                case "resume": Engine.Pause(false); Engine.Frame(frame); return true;
                case "show": Show(); return true;
                case "tap": Engine.Tap(Find(words[1])); break;
                case "set": Set(Find(words[1]), words[2], string.Join(" ", words.Skip(3))); break;
                // Any other first word is an object name: "dice OnMouseDown" becomes
                // Press(Find("dice"), "OnMouseDown", []).
                default: Press(Find(words[0]), words[1], words.Skip(2).ToArray()); break;
            }
            // Only tap, set and method presses reach this step.
            Engine.Frame(frame);
        }
        catch (Exception e)
        {
            // Invoke wraps a method's exception in one whose InnerException holds it, so the inner
            // message is printed. The loop goes on after an error.
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
        return true;
    }

    /// <summary>
    /// Scene.named holds only the first object made under each name.
    /// </summary>
    static GameObject Find(string name) =>
        Scene.named.TryGetValue(name, out var g) ? g : throw new ArgumentException("no object " + name);

    /// <summary>
    /// Components come first and the GameObject itself last, so a component's member wins over a
    /// GameObject member of the same name.
    /// </summary>
    static object[] Targets(GameObject g) => g.GetComponents().Cast<object>().Append(g).ToArray();

    /// <summary>
    /// Object names become a GameObject or that object's component. Everything else goes through
    /// System.Convert.ChangeType, so "3" for an int gives 3, and a value that cannot be parsed
    /// throws.
    /// </summary>
    static object Convert(string value, Type type)
    {
        if (type == typeof(GameObject)) return Find(value);
        if (typeof(Component).IsAssignableFrom(type)) return Find(value).GetComponent(type);
        return System.Convert.ChangeType(value, type);
    }

    static void Press(GameObject g, string method, string[] args)
    {
        foreach (var target in Targets(g))
        {
            // The first public method with that name takes the arguments when its required
            // parameters are no more than the words and its total parameters are no fewer. With
            // one word, M(int a, bool b = false) fits and b gets its default. Overloads are tried
            // in GetMethods order, not by best fit.
            var m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.HasDefaultValue) <= args.Length && x.GetParameters().Length >= args.Length);
            if (m == null) continue;
            var ps = m.GetParameters();
            // Parameters past the given words take their declared default values.
            m.Invoke(target, ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray());
            return;
        }
        throw new ArgumentException(g.name + " has no " + method);
    }

    static void Set(GameObject g, string member, string value)
    {
        foreach (var target in Targets(g))
        {
            // A public field is tried before a property of the same name.
            var f = target.GetType().GetField(member);
            var p = target.GetType().GetProperty(member);
            // A read-only property is passed over, and the search moves on to the next target.
            if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
            if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); return; }
        }
        throw new ArgumentException(g.name + " has no " + member);
    }

    /// <summary>Prints the active objects with their texts, pictures, piece nodes and what pulses.</summary>
    public static void Show()
    {
        // Only root objects start a walk. Their children are printed recursively, indented by
        // depth.
        foreach (var g in Engine.Objects.Where(o => o.transform.parent == null)) Show(g.transform, 0);
        Console.WriteLine("coins " + MyPref.getCoins());
    }

    static void Show(Transform t, int depth)
    {
        var g = t.gameObject;
        // An inactive object hides its whole subtree. "grid" is skipped because it holds 4 boards
        // of 76 nodes, 304 lines of output.
        if (!g.activeSelf || g.name == "grid") return;
        // Each level indents by two spaces.
        var line = new string(' ', depth * 2) + g.name;
        foreach (var c in g.GetComponents())
        {
            if (c is Text x && x.text != "") line += " \"" + x.text + "\"";
            if (c is Image i && i.sprite != null) line += " [" + i.sprite.name + "]";
            if (c is SpriteRenderer r && r.sprite != null) line += " [" + r.sprite.name + "]";
            // A piece reads as potted if isIn is set, else as a node with previousCount if isOpen
            // is set, else as in the yard. It is marked pulsing while animated or open.
            if (c is puck p) line += (p.isIn ? " potted" : p.isOpen ? " node " + p.previousCount : " yard") + (p.isAnimated || p.isOpenState ? " *pulsing*" : "");
            // Only seats that are in play print their roll and potted count.
            if (c is MyPlayer m && m.isPlayable) line += " rolled " + string.Join(",", m.diceNo) + " potted " + m.pottedCount;
        }
        Console.WriteLine(line);
        foreach (Transform child in t) Show(child, depth + 1);
    }
}
