/*
 * Copies values from a parsed JSON object onto a .NET object by reflection. ParseAttributes walks
 * the instance fields and then the properties of the given type, finds each marked member's key
 * using the attribute's comparison, and sets the member to the result of Convert. Convert leaves
 * null and already-assignable values as they are, and changes other values into the member's type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TelneMex.Utils.JsonApi.Attributes;

namespace TelneMex.Utils.JsonApi
{
    public static class JsonApi
    {
        /// <summary>
        /// Sets each field or property of <paramref name="type"/> marked with <see cref="JsonApiAttribute"/>
        /// on <paramref name="target"/> from the key that matches its name. Numbers are converted to the
        /// member's type; lists and dictionaries pass through.
        /// </summary>
        public static void ParseAttributes(this IDictionary<string, object> source, object target, Type type)
        {
            // NonPublic lets private marked fields be set too; static members are skipped. Private
            // members declared in a base class are not returned here, so they are set only when
            // that class is passed as type.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var member in type.GetFields(flags).Cast<MemberInfo>().Concat(type.GetProperties(flags)))
            {
                var attribute = member.GetCustomAttribute<JsonApiAttribute>();
                if (attribute == null)
                {
                    continue;
                }
                // With a case-insensitive comparison and keys "Error" and "error" both present,
                // the first one enumerated wins. A missing key leaves the member untouched.
                var key = source.Keys.FirstOrDefault(k => string.Equals(k, attribute.Name, attribute.Comparison));
                if (key == null)
                {
                    continue;
                }
                if (member is FieldInfo field)
                {
                    field.SetValue(target, Convert(source[key], field.FieldType));
                }
                else
                {
                    ((PropertyInfo) member).SetValue(target, Convert(source[key], ((PropertyInfo) member).PropertyType));
                }
            }
        }

        /// <summary>
        /// Example: MiniJSON yields long 404 for an int field; ChangeType gives int 404. For an
        /// int? member, Nullable is unwrapped first. An out-of-range long throws OverflowException.
        /// </summary>
        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsEnum
                ? Enum.ToObject(target, value)
                : System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
