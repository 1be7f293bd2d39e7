/*
 * Converts JSON text to a Hashtable and back. FromString parses with MiniJSON and copies only the
 * top level into the Hashtable. ToString rebuilds nested dictionaries and lists recursively before
 * serializing.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace TelneMex.Utils.Text
{
    /// <summary>
    /// JSON text to and from Hashtables. Only the top level becomes a Hashtable; nested objects stay
    /// Dictionary&lt;string, object&gt; and arrays List&lt;object&gt;, as MiniJSON gives them.
    /// </summary>
    public static class JsonUtils
    {
        public static Hashtable FromString(string json)
        {
            // A top level that is not a JSON object becomes null through the as cast, which gives
            // an empty Hashtable.
            return FromDictionary(Json.Deserialize(json) as Dictionary<string, object>);
        }

        public static Hashtable FromDictionary(Dictionary<string, object> dictionary)
        {
            var result = new Hashtable();
            if (dictionary != null)
            {
                foreach (var pair in dictionary)
                {
                    // This is a shallow copy, so nested dictionaries and lists are shared with the
                    // parsed result.
                    result[pair.Key] = pair.Value;
                }
            }
            return result;
        }

        public static string ToString(Hashtable hashtable)
        {
            return Json.Serialize(ToSerializable(hashtable));
        }

        /// <summary>
        /// Dictionary keys become strings, so {1: "a"} serializes as {"1":"a"}. Null matches no
        /// type pattern and is returned by the default case.
        /// </summary>
        private static object ToSerializable(object value)
        {
            switch (value)
            {
                case IDictionary dictionary:
                    var map = new Dictionary<string, object>();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        map[entry.Key.ToString()] = ToSerializable(entry.Value);
                    }
                    return map;
                // This must come before IEnumerable, because a string is an IEnumerable of chars
                // and would otherwise become a list of single characters.
                case string _:
                    return value;
                case IEnumerable list:
                    var items = new List<object>();
                    foreach (var item in list)
                    {
                        items.Add(ToSerializable(item));
                    }
                    return items;
                default:
                    return value;
            }
        }
    }
}
