using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TelneMex.Core.Data
{
    /// <summary>
    /// Stores an object as JSON naming its concrete class, so a value read as its base type or as
    /// object comes back as its own class. It keeps public fields and properties with any setter
    /// (not engine objects, not [XmlIgnore] members), and creates objects through non-public
    /// parameterless constructors too.
    /// </summary>
    public class JsonFormatter : IFormatter
    {
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects,
            ContractResolver = new StoredMembersResolver(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.Indented
        });

        public string GetPreferredExtension(Type type)
        {
            return "json";
        }

        public void Serialize(Stream stream, object value, Type type)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
            {
                Serializer.Serialize(writer, value, typeof(object));
            }
        }

        public TValue Deserialize<TValue>(Stream stream, Type type)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            using (var json = new JsonTextReader(reader))
            {
                return (TValue) Serializer.Deserialize(json, typeof(TValue));
            }
        }

        private class StoredMembersResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Engine values (Color, Vector2, ...) are their fields alone.
                if (objectType.IsValueType && objectType.Namespace == "UnityEngine")
                {
                    return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList();
                }
                return base.GetSerializableMembers(objectType);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member is PropertyInfo info)
                {
                    property.Writable = info.GetSetMethod(true) != null;
                    property.Ignored |= !property.Writable;
                }
                // Engine objects are stored on their own, and [XmlIgnore] members are runtime state.
                property.Ignored |= typeof(UnityEngine.Object).IsAssignableFrom(property.PropertyType)
                                    || member.IsDefined(typeof(XmlIgnoreAttribute), true);
                return property;
            }
        }
    }
}
