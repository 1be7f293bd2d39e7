// Stand-in for the Unity engine's coroutines and yield instructions, Time, Application, Debug and Cursor,
// headless. Paths live under the folder named by TELNEMEX_DATA (default ./Data); the streaming assets
// are the checkout's StreamingAssets/ folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitingFor;
        private float _resumeAt;
        private int _yieldFrame;
        internal readonly IEnumerator Root;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            Root = routine;
            _stack.Push(routine);
        }

        internal bool IsDone => _stack.Count == 0;

        internal void Stop() => _stack.Clear();

        internal bool Ready(bool endOfFrame)
        {
            switch (_waitingFor)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case Coroutine inner:
                    return !endOfFrame && inner.IsDone;
                case CustomYieldInstruction custom:
                    return !endOfFrame && !custom.keepWaiting;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                case WaitForSeconds _:
                    return !endOfFrame && Time.frameCount > _yieldFrame && Time.time >= _resumeAt;
                default:
                    return !endOfFrame && Time.frameCount > _yieldFrame;
            }
        }

        internal void Advance()
        {
            while (_stack.Count > 0)
            {
                var top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _stack.Clear();
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitingFor = current;
                _yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait) _resumeAt = Time.time + wait.Seconds;
                return;
            }
        }
    }

    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Always equal to deltaTime here, because this stub has no time scale; in Unity the two
        /// differ whenever Time.timeScale is not 1.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Counts from when this class's static fields are initialized, not from the start of the
        /// program as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)Clock.Elapsed.TotalSeconds;

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }
    }

    public static class Application
    {
        private static readonly string DataPath =
            Path.GetFullPath(Environment.GetEnvironmentVariable("TELNEMEX_DATA") is { Length: > 0 } d ? d : "Data");

        /// <summary>The checkout's root: the first folder upwards from the working folder or the program
        /// that holds StreamingAssets/.</summary>
        internal static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "StreamingAssets"))) return dir.FullName;
                }
            }
            return Directory.GetCurrentDirectory();
        }

        public static string persistentDataPath => Created(DataPath);
        public static string temporaryCachePath => Created(Path.Combine(DataPath, "Temp"));
        public static string streamingAssetsPath => Path.Combine(Root, "StreamingAssets");
        /// <summary>
        /// A fixed true in this stub; Unity gives false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        private static string Created(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The desktop opener stand-in: prints the address and appends it to opened.txt in the
        /// data folder; a mapped host's address is also visited (MappedHosts.Visit).</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("open: " + url);
            File.AppendAllText(Path.Combine(persistentDataPath, "opened.txt"), url + Environment.NewLine);
            Networking.MappedHosts.Visit(url);
        }
    }

    public static class Debug
    {
        private static void Write(string level, object message) => Console.WriteLine(level + message);
        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        /// <summary>
        /// An empty body in this stub; Unity replaces the mouse cursor with the given texture.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}

namespace UnityEngine
{
    public class MissingComponentException : System.Exception
    {
        public MissingComponentException(string message) : base(message) { }
    }
}
