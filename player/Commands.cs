// The start's typed commands, turned into what a user's input would do:
//   tree                     the active objects, one path a line, with each control's state
//   set PATH VALUE           an InputField's text (then the edit ends), a Toggle, a Slider, a Scrollbar
//                            or a Dropdown (index or option text); only active, interactable controls
//   call PATH METHOD [ARGS]  a handler of a component on that object, as a button wired to it in the scene
//                            would: on an active object, or through an active, interactable control
//                            wired to it (then inactive objects too); "click" clicks a Button; pointerdown, pointerup,
//                            pointerclick, begindrag, drag, enddrag [X Y] send pointer events to the active object
//                            on the path; a handler's two extra numbers X Y move the pointer first
//                            (Input.mousePosition); a list drop argument is CELLPATH,FROM,TO
//   key KEY[+MODIFIERS]      a key press (modifiers ctrl, shift, alt, cmd)
//   wait SECONDS             let frames run
//   quit
// Arguments may be quoted with "..."; a path names objects from a root, separated by '/'.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace TelneMex.Player
{
    /// <summary>
    /// Turns one typed line into what a user's input would do. It keeps two pieces of state between
    /// lines: the last pointer position and the time until which the caller should hold back the
    /// next command.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Numbers are parsed and printed with the invariant culture, so "0.5" reads the same
        /// whatever the machine's locale is.
        /// </summary>
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        /// <summary>
        /// Starts at (0,0). Pointer() moves it only when it is given two numbers. Pointer events
        /// that come without coordinates reuse it, and the drag delta is measured from it.
        /// </summary>
        private Vector2 _lastPointer;

        /// <summary>
        /// Measured on the caller's clock, the same `now` passed to Run. Only "wait" sets it.
        /// Program's loop takes no new line until its clock reaches this value.
        /// </summary>
        public double WaitUntil { get; private set; }

        /// <summary>Runs one command line; false means quit.</summary>
        public bool Run(string line, double now)
        {
            var args = Split(line);
            // Blank lines and lines whose first token starts with '#' count as comments. They do
            // nothing and keep the run going.
            if (args.Count == 0 || args[0].StartsWith("#")) return true;
            try
            {
                // A missing argument, such as "wait" with no number, throws
                // ArgumentOutOfRangeException from args[1]. The catch below prints it, and the run
                // continues.
                switch (args[0])
                {
                    case "quit":
                        return false;
                    case "tree":
                        Console.Write(Tree());
                        break;
                    case "wait":
                        // For example, "wait 0.5" read at now = 10.0 sets WaitUntil to 10.5.
                        // Frames keep running meanwhile.
                        WaitUntil = now + double.Parse(args[1], Invariant);
                        break;
                    case "key":
                        Key(args[1]);
                        break;
                    case "set":
                        // set only looks at active objects. A missing value becomes "", which
                        // clears an InputField's text and fails to parse for every other control.
                        Set(Find(args[1], true), args.Count > 2 ? args[2] : "");
                        break;
                    case "call":
                        // Pointer events are sent only to an active object. Every other method may
                        // target an inactive object here, and CheckReachable decides later whether
                        // the handler can be reached.
                        Call(Find(args[1], PointerEvents.ContainsKey(args[2])), args[2], args.Skip(3).ToList());
                        break;
                    default:
                        Console.WriteLine("unknown command: " + args[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                // Reflection wraps a handler's own exception in TargetInvocationException.
                // Printing the inner exception shows the handler's real error.
                Console.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e));
            }
            // Errors never end the run; only "quit" returns false.
            return true;
        }

        /// <summary>
        /// Splits on whitespace outside quotes and drops the quote marks. For example, `set A/B
        /// "hello world"` gives set, A/B and hello world, and `a"b c"d` gives the single token `ab
        /// cd`. An unclosed quote runs to the end of the line.
        /// </summary>
        public static List<string> Split(string line)
        {
            var result = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var ch in line.Trim())
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                    // `any` is set on a quote too, so `""` still yields an empty token.
                    any = true;
                }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    // Runs of whitespace add no empty tokens, because `any` is false until a
                    // character or quote arrives.
                    if (any) result.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(ch);
                    any = true;
                }
            }
            if (any) result.Add(current.ToString());
            return result;
        }

        /// <summary>
        /// Follows every object whose name matches each segment, so duplicate names at any level
        /// are all searched. It returns the first match in root order, then child order, and throws
        /// if none matches.
        /// </summary>
        public static GameObject Find(string path, bool activeOnly)
        {
            var parts = path.Split('/');
            var candidates = Engine.RootObjects.Where(r => r.name == parts[0]).Select(r => r.transform);
            foreach (var part in parts.Skip(1))
            {
                candidates = candidates.SelectMany(c => c.Cast<Transform>().Where(t => t.name == part));
            }
            // activeInHierarchy is false under any inactive ancestor. With activeOnly set, a path
            // through an inactive holder finds nothing.
            var found = candidates.Select(t => t.gameObject).FirstOrDefault(go => !activeOnly || go.activeInHierarchy);
            if (found == null) throw new ArgumentException((activeOnly ? "no active object " : "no object ") + path);
            return found;
        }

        /// <summary>
        /// The first '+' part is the key and the rest are modifiers, matched without regard to
        /// case. For example, "s+ctrl+shift" presses s with Control|Shift. An unknown modifier
        /// throws before any key is pressed.
        /// </summary>
        private static void Key(string text)
        {
            var parts = text.Split('+');
            var modifiers = EventModifiers.None;
            foreach (var m in parts.Skip(1))
            {
                modifiers |= m.ToLowerInvariant() switch
                {
                    "ctrl" or "control" => EventModifiers.Control,
                    "shift" => EventModifiers.Shift,
                    "alt" => EventModifiers.Alt,
                    "cmd" or "command" => EventModifiers.Command,
                    _ => throw new ArgumentException("unknown modifier " + m)
                };
            }
            Input.PressKey(parts[0], modifiers);
        }

        /// <summary>
        /// Sets a value through the control's own property, so its change event fires as it would
        /// for a user. The object's activity is not checked here; Run has already looked the object
        /// up with activeOnly.
        /// </summary>
        public static void Set(GameObject go, string value)
        {
            var selectable = go.GetComponent<Selectable>();
            if (selectable == null) throw new ArgumentException(go.name + " holds no control");
            if (!selectable.IsInteractable()) throw new InvalidOperationException(go.name + " is not interactable");
            switch (selectable)
            {
                case InputField field:
                    field.text = value;
                    // The listeners get field.text read back after assignment, so they hear the
                    // text as the field holds it.
                    field.onEndEdit.Invoke(field.text);
                    break;
                case Toggle toggle:
                    // bool.Parse accepts "true" or "false" in any case. Anything else throws
                    // FormatException, which Run prints.
                    toggle.isOn = bool.Parse(value);
                    break;
                case Slider slider:
                    slider.value = float.Parse(value, Invariant);
                    break;
                case Scrollbar scrollbar:
                    scrollbar.value = float.Parse(value, Invariant);
                    break;
                case Dropdown dropdown:
                    // Option text is tried first, and the value is read as an index only when no
                    // option's text equals it. With options Low and High, "High" selects 1, and
                    // "0" selects 0 unless some option's text is "0".
                    int index = dropdown.options.FindIndex(o => o.text == value);
                    dropdown.value = index >= 0 ? index : int.Parse(value, Invariant);
                    break;
                default:
                    throw new ArgumentException(go.name + " holds no settable control");
            }
        }

        /// <summary>
        /// Names that make "call" send a raw pointer event instead of invoking a method. Run also
        /// checks them to decide whether the object must be active. ExecuteEvents.Execute targets
        /// only the given object, not its parents.
        /// </summary>
        private static readonly Dictionary<string, Action<GameObject, PointerEventData>> PointerEvents =
            new Dictionary<string, Action<GameObject, PointerEventData>>
            {
                ["pointerdown"] = (go, e) => ExecuteEvents.Execute(go, e, ExecuteEvents.pointerDownHandler),
                ["pointerup"] = (go, e) => ExecuteEvents.Execute(go, e, ExecuteEvents.pointerUpHandler),
                ["pointerclick"] = (go, e) => ExecuteEvents.Execute(go, e, ExecuteEvents.pointerClickHandler),
                ["begindrag"] = (go, e) => ExecuteEvents.Execute(go, e, ExecuteEvents.beginDragHandler),
                ["drag"] = (go, e) => ExecuteEvents.Execute(go, e, ExecuteEvents.dragHandler),
                ["enddrag"] = (go, e) => ExecuteEvents.Execute(go, e, ExecuteEvents.endDragHandler),
            };

        /// <summary>
        /// Tries three things in order: "click", a pointer event name, then a method looked up by
        /// reflection on each component in GetComponents order. The first overload whose parameters
        /// bind to the arguments wins.
        /// </summary>
        public void Call(GameObject go, string method, List<string> args)
        {
            if (method == "click")
            {
                var button = go.GetComponent<Button>();
                // click reaches inactive objects through Find, so the button's own activity and
                // interactability are checked here.
                if (button == null || !go.activeInHierarchy || !button.IsInteractable())
                    throw new InvalidOperationException(go.name + " is no active, interactable button");
                button.onClick.Invoke();
                return;
            }
            if (PointerEvents.TryGetValue(method, out var send))
            {
                // Optional X Y move the pointer first. Any arguments past those are ignored.
                send(go, Pointer(args, 0, out _));
                return;
            }
            foreach (var component in go.GetComponents<Component>())
            {
                // Includes non-public instance methods and inherited public ones. Overloads that
                // share the name are tried public first.
                var candidates = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == method).OrderBy(m => m.IsPublic ? 0 : 1);
                foreach (var candidate in candidates)
                {
                    // Reachability is checked only after a binding succeeds. An unreachable
                    // handler therefore throws instead of falling through to another component.
                    if (!TryBind(candidate.GetParameters(), args, out var values)) continue;
                    CheckReachable(go, component, method);
                    var result = candidate.Invoke(component, values);
                    // A non-void result is printed after "=> ". Void handlers print nothing.
                    if (candidate.ReturnType != typeof(void)) Console.WriteLine("=> " + result);
                    return;
                }
            }
            throw new MissingMethodException($"{go.name} has no handler {method} taking {args.Count} argument(s)");
        }

        /// <summary>
        /// A handler that a control of the scene is wired to is reached as that control reaches it: only
        /// while the control is active and interactable. Other handlers are reached on active objects.
        /// </summary>
        private static void CheckReachable(GameObject go, Component component, string method)
        {
            // Scans every Selectable under every root, inactive ones included. It keeps those
            // whose events hold a persistent call to this component and method, as
            // HasPersistentCall reports.
            var wiredFrom = Engine.RootObjects.SelectMany(root => root.GetComponentsInChildren<Selectable>(true))
                .Where(control => Events(control).Any(e => e.HasPersistentCall(component, method))).ToList();
            // When wired controls exist, the target object's own activity does not matter. For
            // example, a handler on an inactive panel is reachable while the active, interactable
            // button wired to it exists.
            bool reachable = wiredFrom.Count > 0
                ? wiredFrom.Any(control => control.gameObject.activeInHierarchy && control.IsInteractable())
                : go.activeInHierarchy;
            if (!reachable) throw new InvalidOperationException($"no active control reaches {go.name} {method}");
        }

        /// <summary>
        /// Walks from the control's concrete type up to, but not including, Selectable. It yields
        /// each UnityEvent field declared on each level, such as a Button's onClick. Null fields
        /// are skipped by the `is` test.
        /// </summary>
        private static IEnumerable<UnityEventBase> Events(Selectable control)
        {
            for (var type = control.GetType(); type != typeof(Selectable); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(control) is UnityEventBase e) yield return e;
                }
            }
        }

        private PointerEventData Pointer(List<string> args, int at, out int used)
        {
            used = 0;
            var data = new PointerEventData(EventSystem.current) { position = _lastPointer };
            // Both strings must parse as floats. If only one does, the pointer stays where it was
            // and no arguments are used.
            if (args.Count >= at + 2 && float.TryParse(args[at], NumberStyles.Float, Invariant, out var x)
                                      && float.TryParse(args[at + 1], NumberStyles.Float, Invariant, out var y))
            {
                data.position = new Vector2(x, y);
                // For example, last (100,50) and arguments "120" "80" give position (120,80) and
                // delta (20,30).
                data.delta = data.position - _lastPointer;
                _lastPointer = data.position;
                Input.mousePosition = data.position;
                used = 2;
            }
            return data;
        }

        /// <summary>
        /// Binds parameters in order. An event-data parameter gets a PointerEventData that takes
        /// optional X Y. Any other parameter takes the next argument, converted. When arguments run
        /// out, a parameter falls back to its default value, or the bind fails.
        /// </summary>
        private bool TryBind(ParameterInfo[] parameters, List<string> args, out object[] values)
        {
            values = new object[parameters.Length];
            int next = 0;
            try
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    var type = parameters[i].ParameterType;
                    // Matches BaseEventData and its subclasses, such as PointerEventData.
                    if (typeof(BaseEventData).IsAssignableFrom(type))
                    {
                        values[i] = Pointer(args, next, out var used);
                        next += used;
                    }
                    else if (next < args.Count)
                    {
                        values[i] = Convert(args[next++], type);
                    }
                    else if (parameters[i].HasDefaultValue)
                    {
                        values[i] = parameters[i].DefaultValue;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (FormatException)
            {
                return false;
            }
            // For a handler without event data, two spare arguments move the pointer before it
            // runs. For example, Foo(int) with "3 400 300" binds 3, then moves to (400,300).
            if (next + 2 == args.Count && !parameters.Any(p => typeof(BaseEventData).IsAssignableFrom(p.ParameterType)))
            {
                Pointer(args, next, out var used);
                next += used;
            }
            // Every argument must be used, so extra arguments rule an overload out.
            return next == args.Count;
        }

        /// <summary>
        /// Vectors and quaternions are comma-separated, with no spaces, such as "1,2" or "0,0,0,1".
        /// A Vector3 given two numbers gets z = 0.
        /// </summary>
        public static object Convert(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            float[] Floats() => text.Split(',').Select(p => float.Parse(p, Invariant)).ToArray();
            if (type == typeof(Vector2))
            {
                var f = Floats();
                return new Vector2(f[0], f[1]);
            }
            if (type == typeof(Vector3))
            {
                var f = Floats();
                return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
            }
            if (type == typeof(Quaternion))
            {
                var f = Floats();
                return new Quaternion(f[0], f[1], f[2], f[3]);
            }
            if (type == typeof(ReorderableList.ReorderableListEventStruct))
            {
                var parts = text.Split(',');
                // The cell is found even when inactive. It serves as both the source and the
                // dropped object.
                var cell = Find(parts[0], false);
                return new ReorderableList.ReorderableListEventStruct
                    { SourceObject = cell, DroppedObject = cell, FromIndex = int.Parse(parts[1], Invariant), ToIndex = int.Parse(parts[2], Invariant) };
            }
            // Accepts what ColorUtility.TryParseHtmlString accepts, such as "#FF0000" or "red".
            if (type == typeof(Color)) return ColorUtility.TryParseHtmlString(text, out var c) ? c : throw new FormatException(text);
            try
            {
                return System.Convert.ChangeType(text, type, Invariant);
            }
            catch (InvalidCastException)
            {
                // Types that ChangeType cannot produce become FormatException, so TryBind moves on
                // to the next overload.
                throw new FormatException(text);
            }
        }

        /// <summary>
        /// Writes the objects depth-first, in root order and then child order.
        /// </summary>
        public static string Tree()
        {
            var sb = new StringBuilder();
            foreach (var root in Engine.RootObjects) Print(root.transform, root.name, sb);
            return sb.ToString();
        }

        private static void Print(Transform t, string path, StringBuilder sb)
        {
            // An inactive object is skipped along with its whole subtree.
            if (!t.gameObject.activeInHierarchy) return;
            var state = string.Join(" ", t.gameObject.GetComponents<Component>().Select(Describe).Where(s => s != null));
            // Two spaces separate the path from the states, for example "Root/Sound  [Toggle
            // isOn=True]". Objects with nothing to describe print the path alone.
            sb.AppendLine(state.Length > 0 ? path + "  " + state : path);
            foreach (Transform child in t) Print(child, path + "/" + child.name, sb);
        }

        private static string Describe(Component c)
        {
            // A non-interactable control is marked " disabled", as in "[Button disabled]".
            var disabled = c is Selectable s && !s.IsInteractable() ? " disabled" : "";
            switch (c)
            {
                case InputField f:
                    return $"[InputField{disabled} text=\"{f.text}\"]";
                case Toggle toggle:
                    return $"[Toggle{disabled} isOn={toggle.isOn}]";
                case Slider slider:
                    return $"[Slider{disabled} value={slider.value.ToString(Invariant)}]";
                case Scrollbar bar:
                    return $"[Scrollbar{disabled} value={bar.value.ToString(Invariant)}]";
                case Dropdown d:
                    // value is the selected index, and the options follow in order, joined by '|'.
                    return $"[Dropdown{disabled} value={d.value} options=({string.Join("|", d.options.Select(o => o.text))})]";
                case Button _:
                    return $"[Button{disabled}]";
                case Text text:
                    return $"[Text \"{text.text}\"]";
                case GridLayoutGroup grid:
                    return $"[Grid constraintCount={grid.constraintCount}]";
                // A RawImage without a texture is left out.
                case RawImage image when image.texture != null:
                    return $"[RawImage {image.texture.width}x{image.texture.height}]";
                default:
                    return null;
            }
        }
    }
}
