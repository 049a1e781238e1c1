// The typed commands: what a user's fingers and the device do to the running game, one command a
// line (see README.md, Player). A PATH names an object from a root ("Canvas/Panel_Menu/GameUI");
// a part "Name#2" is the third child of that name, "@Text" the child showing that text, active
// children first. A PATH that holds spaces, or is followed by free text, may be quoted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using HedgehogTeam.EasyTouch;
using Picker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Numbers are parsed and printed with the invariant culture, so "0.5" reads the same whatever
    /// the machine's locale.
    /// </summary>
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>Set by the quit command.</summary>
    public static bool QuitRequested { get; internal set; }

    /// <summary>Applies one command and returns what it printed.</summary>
    public static string Run(string line)
    {
        var output = new StringWriter();
        try
        {
            // The line is trimmed before splitting, so leading spaces never make an empty command
            // word.
            Execute(line.Trim(), output);
        }
        catch (Exception ex)
        {
            // Any exception from parsing, lookup or a command becomes one "error:" line, and the
            // game keeps running. Handler exceptions inside Pointer and Event are logged instead
            // and never reach here.
            output.WriteLine("error: " + ex.Message);
        }
        return output.ToString();
    }

    static void Execute(string line, TextWriter output)
    {
        List<string> args = Split(line);
        // Empty lines and lines whose first argument starts with # do nothing, which lets a
        // command script carry comments.
        if (args.Count == 0 || args[0].StartsWith("#")) return;
        // The command word is case-insensitive; the arguments keep their case for paths and
        // values.
        string command = args[0].ToLowerInvariant();
        args.RemoveAt(0);
        switch (command)
        {
            case "click":
                // Unquoted arguments are rejoined with single spaces, so `click Canvas/My  Panel`
                // looks for "Canvas/My Panel".
                Click(Find(string.Join(" ", args)));
                break;
            case "down":
            case "up":
            case "enter":
            case "exit":
                Pointer(Find(string.Join(" ", args)), command, Vector2.zero);
                break;
            case "drag":
                // The last two arguments are the drag's dx and dy, and everything before them is
                // the path: `drag FXPanel/Echo/Delay 0 40` drags that knob by (0, 40). With fewer
                // than two arguments the indexing throws, and Run reports it.
                Pointer(Find(string.Join(" ", args.Take(args.Count - 2))), "drag", new Vector2(Number(args[args.Count - 2]), Number(args[args.Count - 1])));
                break;
            case "slide":
                // The final argument is the new value, and the rest is the path.
                Slide(Find(string.Join(" ", args.Take(args.Count - 1))), Number(args[args.Count - 1]));
                break;
            case "type":
                // Gets the raw line, because the typed text can hold runs of spaces and quotes
                // that Split would drop.
                Type(line, args);
                break;
            case "key":
                // Key names match KeyCode members in any case, so "key escape" and "key Escape"
                // both press Escape.
                Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[0], true));
                break;
            case "swipe":
                // Arguments are x, y, dx, dy and an optional touch count. `swipe 100 200 50 0`
                // starts at (100, 200), ends at (150, 200) with delta (50, 0) and uses one touch.
                EasyTouch.RaiseSwipe(new Gesture
                {
                    touchCount = args.Count > 4 ? int.Parse(args[4], Invariant) : 1,
                    startPosition = new Vector2(Number(args[0]), Number(args[1])),
                    position = new Vector2(Number(args[0]) + Number(args[2]), Number(args[1]) + Number(args[3])),
                    deltaPosition = new Vector2(Number(args[2]), Number(args[3]))
                });
                break;
            case "pinch":
                // Pinch and twist each take one number and always report two touches.
                EasyTouch.RaisePinch(new Gesture { touchCount = 2, deltaPinch = Number(args[0]) });
                break;
            case "twist":
                EasyTouch.RaiseTwist(new Gesture { touchCount = 2, twistAngle = Number(args[0]) });
                break;
            case "scrollto":
                GameObject picked = Find(string.Join(" ", args));
                // The path must name an object with a PickerItem that sits in or under a
                // PickerScrollRect; otherwise Required reports which of the two is missing.
                Required<PickerScrollRect>(picked.GetComponentInParent<PickerScrollRect>(), picked).ScrollTo(Required<PickerItem>(picked.GetComponent<PickerItem>(), picked));
                break;
            case "event":
                // Only the first argument is the path here, so a path with spaces must be quoted;
                // the second argument names the method.
                Event(Find(args[0]), args[1], args.Skip(2).ToArray());
                break;
            case "pause":
                // Only the exact word "on" pauses; any other word resumes.
                Host.ApplicationPause(args[0] == "on");
                break;
            case "wait":
                Host.Run(Number(args[0]));
                break;
            case "show":
                if (args.Count == 0)
                {
                    // The roots are copied to a list first, so the walk does not depend on the
                    // live root sequence.
                    foreach (GameObject root in Host.Roots().ToList()) Show(root, 0, output);
                }
                else
                {
                    Show(Find(string.Join(" ", args)), 0, output);
                }
                break;
            case "quit":
                QuitRequested = true;
                break;
            default:
                throw new ArgumentException("unknown command " + command);
        }
    }

    /// <summary>
    /// A value that is not a number throws a FormatException, which Run prints as an error.
    /// </summary>
    static float Number(string s) { return float.Parse(s, Invariant); }

    /// <summary>
    /// Splits on whitespace outside double quotes and drops the quote marks: `click "Canvas/My
    /// Panel"` gives ["click", "Canvas/My Panel"]. An unclosed quote runs to the end of the line.
    /// </summary>
    static List<string> Split(string line)
    {
        var parts = new List<string>();
        var current = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char c in line)
        {
            if (c == '"')
            {
                quoted = !quoted;
                // Marking a quote as content keeps an empty quoted pair as an argument of its own.
                any = true;
            }
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                if (any) parts.Add(current.ToString());
                current.Clear();
                any = false;
            }
            else
            {
                current.Append(c);
                any = true;
            }
        }
        if (any) parts.Add(current.ToString());
        return parts;
    }

    /// <summary>
    /// Turns a missing component into an error that names the type and the object's full path, such
    /// as "no InputField at Canvas/Panel_Menu/SavePanel".
    /// </summary>
    static T Required<T>(T value, GameObject go) where T : class
    {
        if (value == null) throw new ArgumentException("no " + typeof(T).Name + " at " + Path(go));
        return value;
    }

    // ------------------------------------------------------------------ paths

    /// <summary>The object at a path from a root, active or not.</summary>
    public static GameObject Find(string path)
    {
        // The search starts among the scene roots, and each path part narrows it to the children
        // of the previous match.
        IEnumerable<Transform> level = Host.Roots().Select(g => g.transform);
        Transform found = null;
        // Leading and trailing slashes are ignored, so "/Canvas/" finds the same object as
        // "Canvas".
        foreach (string part in path.Trim('/').Split('/'))
        {
            // Only the first match at each level is followed. If that match lacks the next part, a
            // later sibling with the same name is not tried, and the lookup fails.
            found = Pick(level.ToList(), part);
            if (found == null) throw new ArgumentException("no object " + path);
            // Enumerating a Transform yields its direct children.
            level = found.Cast<Transform>();
        }
        return found.gameObject;
    }

    static Transform Pick(List<Transform> candidates, string part)
    {
        // OrderBy is stable, so active candidates come first and sibling order is kept within each
        // group. A plain name or "Name#0" therefore prefers an active object.
        candidates = candidates.OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1).ToList();
        if (part.StartsWith("@"))
        {
            string text = part.Substring(1);
            // A candidate matches when it or any descendant, inactive ones included, has a Text
            // reading exactly the given text. The candidate itself is returned, so "@Save" under
            // SaveBG picks SaveBtn, whose "Text" child reads "Save".
            return candidates.FirstOrDefault(t => t.GetComponentsInChildren<Text>(true).Any(x => x.text == text));
        }
        int hash = part.LastIndexOf('#');
        int index;
        // A '#' at the start, or followed by a non-number, stays part of a literal name.
        if (hash > 0 && int.TryParse(part.Substring(hash + 1), out index))
        {
            // Candidates with the name before '#' are counted from zero in the active-first order:
            // "Item#1" is the second of them, and an index past the end finds nothing.
            return candidates.Where(t => t.gameObject.name == part.Substring(0, hash)).Skip(index).FirstOrDefault();
        }
        return candidates.FirstOrDefault(t => t.gameObject.name == part);
    }

    static string Path(GameObject go)
    {
        // Builds the path from the root down by recursion; it is used only in error messages.
        return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
    }

    // ------------------------------------------------------------------ touches

    /// <summary>A tap: pointer down, up and click, each to the nearest handler upward, as
    /// Unity's event system sends them; a picker item also gets its click.</summary>
    static void Click(GameObject go)
    {
        Pointer(go, "down", Vector2.zero);
        Pointer(go, "up", Vector2.zero);
        Pointer(go, "click", Vector2.zero);
        // A picker item is also clicked directly, after the three pointer events.
        PickerItem item = go.GetComponent<PickerItem>();
        if (item != null) item.Click();
    }

    static Vector2 ScreenPoint(GameObject go)
    {
        Vector3 p = go.transform.position;
        // Objects under a root named "Canvas" use their position as the screen point. World
        // objects go through the main camera, and without one their world x and y are used as they
        // are.
        if (go.transform.root.name == "Canvas" || Camera.main == null) return new Vector2(p.x, p.y);
        return Camera.main.WorldToScreenPoint(p);
    }

    static void Pointer(GameObject go, string kind, Vector2 delta)
    {
        // Pointer events need an active target, although Find returns inactive objects too.
        if (!go.activeInHierarchy) throw new ArgumentException(Path(go) + " is not active");
        Vector2 at = ScreenPoint(go);
        // For a drag at centre (500, 300) with delta (0, 40), the press is at (600, 300) and the
        // position is (600, 340). An enter always reports a delta of (1, 0).
        var data = new PointerEventData(EventSystem.current)
        {
            // A drag starts beside the object's centre, so a knob turns around it.
            pressPosition = kind == "drag" ? at + new Vector2(100f, 0f) : at,
            position = kind == "drag" ? at + new Vector2(100f, 0f) + delta : at,
            delta = kind == "enter" ? new Vector2(1f, 0f) : delta,
            pointerEnter = go,
            pointerPress = go
        };
        // Walks up from the target to the first object with at least one matching enabled handler.
        // Every matching component there gets the event, and the walk stops. If no object matches,
        // the command does nothing.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Component[] handlers = t.GetComponents<Component>().Where(c => Handles(c, kind)).ToArray();
            if (handlers.Length == 0) continue;
            foreach (Component c in handlers)
            {
                try
                {
                    // Each handler's exception is logged on its own, so the other handlers on the
                    // same object still run and the command does not fail.
                    Send(c, kind, data);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
            return;
        }
    }

    static bool Handles(Component c, string kind)
    {
        // Disabled behaviours, and behaviours on inactive objects, are not handlers.
        if (c is Behaviour b && !b.isActiveAndEnabled) return false;
        switch (kind)
        {
            case "down": return c is IPointerDownHandler;
            case "up": return c is IPointerUpHandler;
            case "enter": return c is IPointerEnterHandler;
            case "exit": return c is IPointerExitHandler;
            case "click": return c is IPointerClickHandler;
            // Any other kind, which here means "drag", maps to IDragHandler; Send uses the same
            // default, so the two switches must list the same kinds.
            default: return c is IDragHandler;
        }
    }

    static void Send(Component c, string kind, PointerEventData data)
    {
        switch (kind)
        {
            case "down": ((IPointerDownHandler)c).OnPointerDown(data); break;
            case "up": ((IPointerUpHandler)c).OnPointerUp(data); break;
            case "enter": ((IPointerEnterHandler)c).OnPointerEnter(data); break;
            case "exit": ((IPointerExitHandler)c).OnPointerExit(data); break;
            case "click": ((IPointerClickHandler)c).OnPointerClick(data); break;
            default: ((IDragHandler)c).OnDrag(data); break;
        }
    }

    static void Slide(GameObject go, float value)
    {
        // A Slider is tried first and then a Scrollbar; an object with neither is an error.
        Slider slider = go.GetComponent<Slider>();
        if (slider != null)
        {
            slider.value = value;
            return;
        }
        Required<Scrollbar>(go.GetComponent<Scrollbar>(), go).value = value;
    }

    /// <summary>type PATH TEXT: the text is the rest of the line after the path.</summary>
    static void Type(string line, List<string> args)
    {
        // Drops the command word and the spaces after it: `type SavePanel/SaveBG/InputField my
        // song` leaves "SavePanel/SaveBG/InputField my  song", with the inner spacing kept.
        string rest = line.Substring(line.IndexOf(' ') + 1).TrimStart();
        string path;
        if (rest.StartsWith("\""))
        {
            // Without a closing quote IndexOf returns -1, and Substring throws, which Run reports.
            int end = rest.IndexOf('"', 1);
            path = rest.Substring(1, end - 1);
            rest = rest.Substring(end + 1);
        }
        else
        {
            // An unquoted path is the first argument from Split, cut from the front of the raw
            // text by its length.
            path = args[0];
            rest = rest.Substring(path.Length);
        }
        GameObject go = Find(path);
        // Spaces around the typed text are trimmed, and the object must have an InputField.
        Required<InputField>(go.GetComponent<InputField>(), go).text = rest.Trim();
    }

    /// <summary>An inspector or animation event: the named method of a component of the object,
    /// with the arguments converted to its parameters.</summary>
    static void Event(GameObject go, string method, string[] args)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            // Components are tried in the order GetComponents returns them. The first one with a
            // method of that name and argument count, public or not, is invoked, and the rest are
            // ignored.
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) continue;
            // Enum parameters are parsed by member name, case-sensitive. Other parameters go
            // through Convert.ChangeType with the invariant culture, so "0.5" becomes 0.5f for a
            // float parameter. A failed conversion throws before anything is invoked.
            object[] values = m.GetParameters().Select((p, i) => p.ParameterType.IsEnum
                ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, Invariant)).ToArray();
            try
            {
                m.Invoke(c, values);
            }
            catch (TargetInvocationException ex)
            {
                // An exception thrown inside the method is logged with its own stack rather than
                // printed as a command error.
                Debug.LogException(ex.InnerException);
            }
            return;
        }
        // Reached only when no component has a matching method.
        throw new ArgumentException("no method " + method + " with " + args.Length + " arguments on " + Path(go));
    }

    // ------------------------------------------------------------------ show

    static void Show(GameObject go, int depth, TextWriter output)
    {
        // The starting object is always printed. Below it only objects that are active themselves
        // are printed, each indented two spaces per level.
        if (depth == 0 || go.activeSelf)
        {
            // Below the starting object, "(inactive)" can appear only when the starting object's
            // own ancestors are inactive.
            output.WriteLine(new string(' ', depth * 2) + go.name + Describe(go) + (go.activeInHierarchy ? "" : " (inactive)"));
        }
        // Children of an object that is inactive itself are not walked.
        if (!go.activeSelf) return;
        foreach (Transform child in go.transform.Cast<Transform>().ToList())
        {
            if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1, output);
        }
    }

    static string Describe(GameObject go)
    {
        var s = new StringBuilder();
        // Each component is described by the first branch its type matches. Default values such as
        // white colours, empty texts and unit scale are left out to keep the lines short.
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Text text)
            {
                // Newlines are escaped so that every object stays on one output line.
                if (text.text.Length > 0) s.Append(" text=\"" + text.text.Replace("\n", "\\n") + "\"");
                if (text.color != Color.white) s.Append(" textColor=" + text.color);
            }
            else if (c is Image image)
            {
                if (image.sprite != null) s.Append(" sprite=" + image.sprite.name);
                if (image.color != Color.white) s.Append(" color=" + image.color);
            }
            else if (c is SpriteRenderer sprite)
            {
                if (sprite.sprite != null) s.Append(" sprite=" + sprite.sprite.name);
                if (sprite.color != Color.white) s.Append(" color=" + sprite.color);
            }
            else if (c is MeshRenderer mesh && mesh.material != null) s.Append(" material=" + mesh.material.name);
            else if (c is Slider slider) s.Append(" value=" + Format(slider.value));
            else if (c is Scrollbar scrollbar) s.Append(" value=" + Format(scrollbar.value));
            else if (c is Toggle toggle) s.Append(toggle.isOn ? " on" : " off");
            else if (c is Button button && !button.interactable) s.Append(" disabled");
            else if (c is Outline outline && outline.enabled) s.Append(" outline");
            else if (c is Animator animator)
            {
                if (animator.CurrentState != null) s.Append(" state=" + animator.CurrentState);
                // Every animator parameter is appended as key=value.
                foreach (var p in animator.Parameters) s.Append(" " + p.Key + "=" + p.Value);
            }
            else if (c is NoteScore || c is MeasureLine) s.Append(" x=" + Format(go.transform.localPosition.x));
            else if (c is Camera || c is KeyboardScrollController)
            {
                // Cameras and keyboard scroll controllers show their world position and Euler
                // rotation. Cameras also show their orthographic size or their field of view.
                Vector3 p = go.transform.position, r = go.transform.eulerAngles;
                s.Append(" position=" + Format(p) + " rotation=" + Format(r));
                if (c is Camera camera) s.Append(camera.orthographic ? " size=" + Format(camera.orthographicSize) : " fov=" + Format(camera.fieldOfView));
            }
        }
        // The local scale is shown only when it differs from one.
        Vector3 scale = go.transform.localScale;
        if (scale != Vector3.one) s.Append(" scale=" + Format(scale));
        return s.ToString();
    }

    /// <summary>
    /// Prints up to three decimals without trailing zeros: 0.5 prints as "0.5", 1.23456 as "1.235"
    /// and 2 as "2".
    /// </summary>
    static string Format(float f) { return f.ToString("0.###", Invariant); }

    static string Format(Vector3 v) { return "(" + Format(v.x) + "," + Format(v.y) + "," + Format(v.z) + ")"; }
}
