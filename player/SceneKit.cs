// Helpers for the scene builders: what a Unity scene file holds (objects, components, the values and
// links set in the inspector, persistent event calls), written as code.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TelneMex.Player
{
    public static class SceneKit
    {
        /// <summary>A new object under the parent (a root when null).</summary>
        public static GameObject Node(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>A new object holding the component.</summary>
        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component =>
            Node(name, parent, active).AddComponent<T>();

        /// <summary>Puts a NegativeNumberBlocker on a count or size field; called after its other persistent calls are wired,
        /// so that they hear the mended value last.</summary>
        public static InputField NonNegative(this InputField field)
        {
            field.onValueChanged.Wire(field.gameObject.AddComponent<NegativeNumberBlocker>(), nameof(NegativeNumberBlocker.OnValueChanged));
            return field;
        }

        /// <summary>Sets a field or property as the inspector would (any access level, inherited too).</summary>
        public static T Set<T>(this T target, string member, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var field = type.GetField(member, flags);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return target;
                }
                var property = type.GetProperty(member, flags);
                if (property != null && property.GetSetMethod(true) != null)
                {
                    property.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        public static object Get(this object target, string member)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var field = type.GetField(member, flags);
                if (field != null) return field.GetValue(target);
                var property = type.GetProperty(member, flags);
                if (property != null) return property.GetValue(target);
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        /// <summary>Wires an event to a method of a scene object, as a persistent call.</summary>
        public static void Wire(this UnityEventBase unityEvent, UnityEngine.Object target, string method, params object[] arguments) =>
            unityEvent.AddPersistentListener(target, method, arguments);

        /// <summary>The first component of that type in the tree, inactive objects included.</summary>
        public static T Find<T>(Transform root) => root.GetComponentsInChildren<T>(true).FirstOrDefault();
    }
}
