/*
 * Runs the game from a script on standard input. First it reads option pairs from the command
 * line, then builds the scene once, then turns each remaining line into a command word list for
 * Run. Most commands drive the game by calling Engine.Frame with touches, keys or contact
 * callbacks. Others reach members through reflection: Find picks a component, and Value turns text
 * into a typed argument or field value. Any exception from a command is printed, and the loop
 * moves on to the next line.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: sets up the device, loads the scene and plays it, reading the player's commands
/// from standard input (see README.md).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Options come in name and value pairs, so a last word with no value is ignored. For
        // example, with three words only the pair at index 0 is read, because 2 + 1 < 3 is false.
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                // This runs outside the try, so an unknown language name throws out of Main before
                // the scene loads.
                case "--language": Application.systemLanguage = Enum.Parse<SystemLanguage>(args[i + 1]); break;
                case "--region": PreciseLocale.Region = args[i + 1]; break;
                case "--prefs": PlayerPrefs.UseFile(args[i + 1]); break;
                // The unknown option's value word is still skipped with it.
                default: Console.WriteLine("unknown option " + args[i]); break;
            }
        }
        Scene.Load();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped without being
            // echoed.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                // Reflection wraps an exception thrown by the invoked member in a
                // TargetInvocationException, so its inner message is the one worth printing.
                Console.WriteLine($"cannot do '{line}': {(e as TargetInvocationException)?.InnerException?.Message ?? e.Message}");
            }
        }
    }

    public static void Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                // Seconds become sixtieths: "wait 0.5" gives 30 frames and "wait 0.005" rounds to
                // 0. A negative time gives no frames.
                for (var n = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60); n > 0; n--)
                {
                    Engine.Frame();
                }
                break;
            case "touch":
                // Words are finger id, phase (case-insensitive), x and y, with decimals read in
                // invariant culture. An example is "touch 0 began 120 300".
                var touch = new Touch { fingerId = int.Parse(words[1]), phase = Enum.Parse<TouchPhase>(words[2], true), position = new Vector2(float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture)) };
                Engine.Frame(touches: new[] { touch });
                break;
            case "fur":
                var fur = new Collision2D(Engine.Objects.First(o => o.tag == "Fur"));
                // Only heads held by that finger get the message. The list is built now, before
                // the frame runs.
                var held = ClipControl.Instance.ClipHeads.Where(h => h != null && h.LinkedTouchId == int.Parse(words[1])).ToList();
                // Any second word other than "on" sends the exit message.
                Engine.Frame(contacts: () => held.ForEach(h => h.SendMessage(words[2] == "on" ? "OnCollisionEnter2D" : "OnCollisionExit2D", fur)));
                break;
            case "trigger":
                var trigger = Engine.Objects.First(o => o.name == "MenuTrigger").GetComponent<BoxCollider2D>();
                // First throws when no menu item has that level id, and Main reports it as an
                // error.
                var item = Engine.Objects.SelectMany(o => o.GetComponents<LevelMenuItem>()).First(i => i.LevelId == int.Parse(words[1]));
                Engine.Frame(contacts: () => item.SendMessage("OnTriggerEnter2D", trigger));
                break;
            case "key":
                Engine.Frame(keys: new[] { Enum.Parse<KeyCode>(words[1], true) });
                break;
            // A click runs no frame. It fires the object's Button and, when the object has one,
            // its enabled QuickTap, in that order.
            case "click":
                var target = Engine.Objects.First(o => o.name == words[1]);
                target.GetComponent<Button>()?.Click();
                if (target.GetComponent<QuickTap>() is { enabled: true } tap)
                {
                    tap.onTap.Invoke();
                }
                break;
            case "call":
                Call(words[1], words[2], words.Skip(3).ToArray());
                break;
            case "set":
                // The field is looked up in public fields only. The value is the rest of the line
                // rejoined with single spaces, so "set X F a  b" stores "a b".
                var (owner, field) = Find(words[1], c => c.GetType().GetField(words[2]));
                field.SetValue(owner, Value(string.Join(" ", words.Skip(3)), field.FieldType));
                break;
            case "show":
                Show();
                break;
            default:
                throw new ArgumentException("unknown command");
        }
    }

    // The scene's script of that type (an active one first), or a script of the object of that name.
    static (Component, T) Find<T>(string name, Func<Component, T> member) where T : class =>
        Engine.Objects.OrderBy(o => !o.activeInHierarchy).SelectMany(o => o.GetComponents<Component>().Where(c => o.name == name || c.GetType().Name == name))
            .Select(c => (c, member(c))).First(p => p.Item2 != null);

    // As a button bound in the scene would: missing arguments take their defaults, a callback
    // prints its name, and a coroutine is started on its owner.
    static void Call(string name, string method, string[] words)
    {
        // Public methods are tried first, then a property, then a field. With overloads, the first
        // method of that name wins. If nothing matches, Find throws.
        var (owner, m) = Find(name, c => (MemberInfo)c.GetType().GetMethods().FirstOrDefault(m => m.Name == method)
                                          ?? (MemberInfo)c.GetType().GetProperty(method) ?? c.GetType().GetField(method));
        object result;
        if (m is MethodInfo mi)
        {
            var ps = mi.GetParameters();
            // The last word argument takes the rest of the line.
            var n = ps.Count(p => p.ParameterType != typeof(Action));
            // Action parameters take no word. When there are more words than word parameters, the
            // extra ones are folded into the last. For example, with two parameters, "x y z" gives
            // "x" and "y z".
            var texts = n > 0 && words.Length > n ? words.Take(n - 1).Append(string.Join(" ", words.Skip(n - 1))).ToArray() : words;
            // Each parameter gets one of three things: a printing callback if it is an Action, the
            // converted word, or its default value (null when it has none).
            result = mi.Invoke(owner, ps.Select((p, i) =>
                p.ParameterType == typeof(Action) ? (Action)(() => Console.WriteLine(p.Name + " called"))
                : i < texts.Length ? Value(texts[i], p.ParameterType)
                : p.HasDefaultValue ? p.DefaultValue : null).ToArray());
            // A returned IEnumerator is run as a coroutine on the owner and nothing is printed, so
            // the owner must be a MonoBehaviour.
            if (result is IEnumerator routine)
            {
                ((MonoBehaviour)owner).StartCoroutine(routine);
                return;
            }
            if (mi.ReturnType == typeof(void))
            {
                return;
            }
        }
        else
        {
            result = m is PropertyInfo property ? property.GetValue(owner) : ((FieldInfo)m).GetValue(owner);
        }
        Console.WriteLine($"= {result}");
    }

    /// <summary>
    /// Text becomes a value of the given type. Strings pass through and enums are parsed by name,
    /// case-sensitive.
    /// </summary>
    static object Value(string text, Type type)
    {
        if (type == typeof(string))
        {
            return text;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, text);
        }
        if (type == typeof(Color) || type == typeof(Vector3))
        {
            // Numbers are comma-separated: "1,0.5,0" gives a Vector3, and a Color with three
            // numbers gets alpha 1.
            var c = text.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return type == typeof(Vector3) ? new Vector3(c[0], c[1], c[2]) : new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f);
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            // A component argument is found the way Find finds one: on the object of that name, or
            // by its type name.
            return Find(text, c => type.IsInstanceOfType(c) ? c : null).Item2;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            // Any other engine object is made fresh and blank, carrying the given text as its
            // name.
            var asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = text;
            return asset;
        }
        // Everything else goes through Convert in invariant culture, so "2.5" reads the same on
        // any machine.
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>What the screen holds.</summary>
    public static void Show()
    {
        var level = GameplayManager.Instance.CurrentGameLevel;
        // With no current level, "none" is printed instead of an id.
        Console.WriteLine($"time {Time.time:0.00} s, time scale {Time.timeScale}, level {(level == null ? "none" : level.LevelId.ToString())}");
        foreach (var o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            // Only names ending in Panel or Button count as shown, and "clickable" needs an
            // interactable Button.
            if (o.name.EndsWith("Panel") || o.name.EndsWith("Button"))
            {
                Console.WriteLine($"shown {o.name}{(o.GetComponent<Button>() is { interactable: true } ? " clickable" : "")}");
            }
            foreach (var t in o.GetComponents<Text>().Where(t => t.text != string.Empty))
            {
                Console.WriteLine($"text {o.name}: \"{t.text}\" alpha {t.color.a:0.00}");
            }
            foreach (var t in o.GetComponents<TextMesh>().Where(t => t.text != string.Empty))
            {
                Console.WriteLine($"text {o.name}: \"{t.text}\" alpha {t.color.a:0.00} size {t.fontSize}");
            }
            foreach (var h in o.GetComponents<ClipHead>())
            {
                // The clip line gives the finger, the 2D position and the x scale. It is marked
                // while the head's StartedDestroy is set.
                Console.WriteLine($"clip {o.name} finger {h.LinkedTouchId} at {(Vector2)h.transform.position} scale {h.transform.localScale.x:0.00}{(h.StartedDestroy ? " handing over" : "")}");
            }
        }
    }
}
