// Stand-in for the Unity engine's keyboard and mouse input (Input, Event, KeyCode), headless: the start
// feeds key presses with Input.PressKey and pointer positions with Input.mousePosition; a press is seen by
// Input.GetKey/GetKeyDown/inputString and by Event.current in OnGUI during the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        LeftCommand = 310
    }

    [Flags]
    public enum EventModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        Command = 8
    }

    public enum EventType
    {
        KeyDown = 4,
        Repaint = 7,
        Layout = 8
    }

    public sealed class Event
    {
        public EventType type { get; set; } = EventType.Repaint;
        public KeyCode keyCode { get; set; }
        public EventModifiers modifiers { get; set; }
        public char character { get; set; }

        /// <summary>
        /// Unity's Event.current is null outside OnGUI. Here it is never null: between frames, and
        /// in frames without a queued press, it holds a default Repaint event.
        /// </summary>
        public static Event current { get; internal set; } = new Event();

        /// <summary>Unity's key syntax: ^ Control, # Shift, &amp; Alt, % Command, then the key name.</summary>
        public static Event KeyboardEvent(string key)
        {
            var e = new Event { type = EventType.KeyDown };
            int i = 0;
            for (; i < key.Length - 1 && "^#&%".IndexOf(key[i]) >= 0; i++)
            {
                e.modifiers |= key[i] switch
                {
                    '^' => EventModifiers.Control,
                    '#' => EventModifiers.Shift,
                    '&' => EventModifiers.Alt,
                    _ => EventModifiers.Command
                };
            }
            e.keyCode = Input.ParseKey(key.Substring(i));
            return e;
        }

        public override bool Equals(object obj) =>
            obj is Event other && other.type == type && other.keyCode == keyCode && other.modifiers == modifiers;

        public override int GetHashCode() => HashCode.Combine(type, keyCode, modifiers);
    }

    public static class Input
    {
        private static readonly Queue<Event> Pending = new Queue<Event>();
        private static Event _current;

        public static Vector3 mousePosition { get; set; }

        public static string inputString =>
            _current == null ? "" : _current.character != '\0' ? _current.character.ToString() : "";

        public static bool GetKeyDown(KeyCode key) => _current != null && _current.keyCode == key;

        /// <summary>
        /// Unity's GetKey stays true for as long as a key is held. Here a key counts as down only
        /// during the one frame of its queued press. A Control, Shift or Alt key also counts when
        /// that press carries the matching modifier.
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            if (_current == null) return false;
            var m = _current.modifiers;
            return _current.keyCode == key
                   || ((key == KeyCode.LeftControl || key == KeyCode.RightControl) && m.HasFlag(EventModifiers.Control))
                   || ((key == KeyCode.LeftShift || key == KeyCode.RightShift) && m.HasFlag(EventModifiers.Shift))
                   || ((key == KeyCode.LeftAlt || key == KeyCode.RightAlt) && m.HasFlag(EventModifiers.Alt));
        }

        internal static KeyCode ParseKey(string name)
        {
            if (name.Length == 1 && char.IsLetter(name[0])) return KeyCode.A + (char.ToLowerInvariant(name[0]) - 'a');
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            if (name.Equals("enter", StringComparison.OrdinalIgnoreCase)) return KeyCode.Return;
            if (name.Equals("esc", StringComparison.OrdinalIgnoreCase)) return KeyCode.Escape;
            return Enum.TryParse(name, true, out KeyCode code) ? code : KeyCode.None;
        }

        /// <summary>Queues a key press ("z", "Return", "Escape", ...) with its modifiers; each frame takes one.</summary>
        public static void PressKey(string key, EventModifiers modifiers = EventModifiers.None)
        {
            var code = ParseKey(key);
            if (code == KeyCode.None) throw new ArgumentException("Unknown key: " + key);
            char character = code == KeyCode.Space ? ' '
                : code == KeyCode.Backspace ? '\b'
                : key.Length == 1 && char.IsLetterOrDigit(key[0]) ? (modifiers.HasFlag(EventModifiers.Shift) ? char.ToUpperInvariant(key[0]) : key[0])
                : '\0';
            if (modifiers.HasFlag(EventModifiers.Control) || modifiers.HasFlag(EventModifiers.Command)) character = '\0';
            lock (Pending) Pending.Enqueue(new Event { type = EventType.KeyDown, keyCode = code, modifiers = modifiers, character = character });
        }

        internal static void BeginFrame()
        {
            lock (Pending) _current = Pending.Count > 0 ? Pending.Dequeue() : null;
            Event.current = _current ?? new Event();
        }

        internal static void EndFrame()
        {
            _current = null;
            Event.current = new Event();
        }
    }
}
