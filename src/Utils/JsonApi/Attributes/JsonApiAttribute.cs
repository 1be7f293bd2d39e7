using System;

namespace TelneMex.Utils.JsonApi.Attributes
{
    /// <summary>
    /// Names the JSON key a field or property is read from, and how the key is compared.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonApiAttribute : Attribute
    {
        public JsonApiAttribute(string name, StringComparison comparison)
        {
            Name = name;
            Comparison = comparison;
        }

        public string Name { get; }

        public StringComparison Comparison { get; }
    }
}
