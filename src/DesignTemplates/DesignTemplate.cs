/*
 * Base for design templates, each of which gets a new GUID id and a display name on creation and
 * serializes to a Hashtable. Subclasses call the base ToObject to write the type, id and name and
 * then add their own keys. FromObject reads the id and name back, replacing the generated id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelneMex.DesignTemplates
{
    [Obsolete]
    public abstract class DesignTemplate : IPattern
    {
        public const string TYPE_PROPERTY_NAME = "Type";

        private const string _ID_PROPERTY_NAME = "Id";
        private const string _NAME_PROPERTY_NAME = "Name";
        
        protected DesignTemplate(string name)
        {
            Id = Guid.NewGuid().ToString();
            Name = name;
        }

        public string Id { get; private set; }
        public string Name { get; set; }
        public abstract PatternType Type { get; }

        /// <summary>
        /// The stored resources the template shows, as (key, storage type) pairs; null for none.
        /// </summary>
        public virtual IEnumerable<KeyValuePair<object, Type>> LinkedResources => null;
        
        #region Serialize


        [Obsolete]
        public virtual void ToObject(ref Hashtable value)
        {
            // Hashtable.Add throws on a duplicate key, so the table passed in must not already
            // hold these keys.
            value.Add(TYPE_PROPERTY_NAME, Type.ToString());
            value.Add(_ID_PROPERTY_NAME, Id);
            value.Add(_NAME_PROPERTY_NAME, Name);
        }
        
        [Obsolete]
        public virtual void FromObject(Hashtable value)
        {
            // The type key is not read back here; DesignTemplateManager reads it to choose the
            // subclass before calling this.
            Id = value[_ID_PROPERTY_NAME].ToString();
            Name = value[_NAME_PROPERTY_NAME].ToString();
        }

        #endregion
    }
}
