// Stand-in for the Unity engine's JsonUtility, handing on to Newtonsoft.Json with Unity's rules: only
// fields are written, public or [SerializeField] ones ([NonSerialized] and readonly ones left out), no
// properties; FromJson builds an object without running a constructor that takes arguments (as Unity
// does), and fields missing from the text keep their values. A UnityEngine.Object field is written as
// {"instanceID":N} and read back as null; a string in its place names a Resources asset (the form of
// the .asset files that Resources loads).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var contract = (JsonObjectContract)Settings.ContractResolver.ResolveContract(type);
            // Unity's FromJson rejects types derived from UnityEngine.Object, such as
            // MonoBehaviour and ScriptableObject, and points to FromJsonOverwrite; this stub
            // creates and fills them like any other type.
            var obj = contract.DefaultCreator();
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }

        private sealed class FieldResolver : DefaultContractResolver
        {
            private static readonly JsonConverter Reference = new ObjectReferenceConverter();

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null || contract.DefaultCreatorNonPublic)
                {
                    var ctor = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    contract.DefaultCreator = ctor != null ? () => ctor.Invoke(null) : () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var seen = new HashSet<string>();
                var properties = new List<JsonProperty>();
                foreach (var field in FieldFiller.SerializedFields(type).Where(f => !f.IsStatic && seen.Add(f.Name)))
                {
                    var property = CreateProperty(field, memberSerialization);
                    property.Readable = property.Writable = true;
                    property.Ignored = false;
                    var t = field.FieldType;
                    var element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                    if (typeof(Object).IsAssignableFrom(t)) property.Converter = Reference;
                    else if (element != null && typeof(Object).IsAssignableFrom(element)) property.ItemConverter = Reference;
                    properties.Add(property);
                }
                return properties;
            }
        }

        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                new JObject { ["instanceID"] = ((Object)value).GetInstanceID() }.WriteTo(writer);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                return token.Type == JTokenType.String ? Resources.Load((string)token, objectType) : null;
            }
        }
    }
}
