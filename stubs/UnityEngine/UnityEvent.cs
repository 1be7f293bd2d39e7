// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and
// persistent calls. A persistent call is what a scene wires in the inspector (a target object and a
// method name); scene builders add them with AddPersistentListener, and Instantiate points the calls of
// a copied tree at the copies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object[] arguments;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private readonly List<Delegate> _listeners = new List<Delegate>();

        /// <summary>Wires a method of a scene object as the inspector would; fixed arguments replace the
        /// event's own.</summary>
        public void AddPersistentListener(Object target, string methodName, params object[] arguments) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });

        public int GetPersistentEventCount() => m_PersistentCalls.Count;

        /// <summary>Whether the scene wired this event to that method of that object.</summary>
        public bool HasPersistentCall(Object target, string methodName) =>
            m_PersistentCalls.Any(call => call.target == target && call.methodName == methodName);

        protected void Add(Delegate listener) => _listeners.Add(listener);

        protected void Remove(Delegate listener) => _listeners.Remove(listener);

        public void RemoveAllListeners() => _listeners.Clear();

        protected void InvokeAll(params object[] args)
        {
            foreach (var call in m_PersistentCalls.ToList())
            {
                if (call.target == null) continue;
                var callArgs = call.arguments != null && call.arguments.Length > 0 ? call.arguments : args;
                // Finds the method by name and parameter count only, falling back to a
                // parameterless one, so the first overload that reflection lists with a matching
                // count wins; Unity's lookup also matches the parameter types of the call.
                var method = FindMethod(call.target.GetType(), call.methodName, callArgs.Length)
                             ?? FindMethod(call.target.GetType(), call.methodName, 0);
                // Throws when neither lookup finds a method; Unity instead leaves such a call out
                // and still invokes the other listeners.
                if (method == null) throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                var parameters = method.GetParameters();
                var values = parameters.Select((p, i) => Convert(callArgs[i], p.ParameterType)).ToArray();
                Unwrapped(() => method.Invoke(call.target, values));
            }
            foreach (var listener in _listeners.ToList()) Unwrapped(() => listener.DynamicInvoke(args));
        }

        private static void Unwrapped(Func<object> call)
        {
            try
            {
                call();
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static object Convert(object value, Type type) =>
            value == null || type.IsInstanceOfType(value) ? value
            : type.IsEnum ? Enum.ToObject(type, value)
            : System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);

        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                if (method != null) return method;
            }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) => InvokeAll(arg0, arg1, arg2, arg3);
    }
}
