/*
 * Saves and loads a preset template's texture id in the Hashtable form, and reports that id as a
 * Texture2D resource the template depends on.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TelneMex.DesignTemplates
{
    /// <summary>
    /// Template showing a stored picture, named by its texture id.
    /// </summary>
    [Obsolete]
    public class PresetDesignTemplate : DesignTemplate
    {
        private const string _IMAGE_ID_PROPERTY_NAME = "ImageId";

        public PresetDesignTemplate() : base("Preset")
        {
        }

        public override PatternType Type => PatternType.Preset;

        public string ImageId { get; set; }

        /// <summary>
        /// A new one-element array is built on each read, and a null ImageId still gives one pair
        /// with a null key.
        /// </summary>
        public override IEnumerable<KeyValuePair<object, Type>> LinkedResources =>
            new[] { new KeyValuePair<object, Type>(ImageId, typeof(UnityEngine.Texture2D)) };

        [Obsolete]
        public override void ToObject(ref Hashtable value)
        {
            base.ToObject(ref value);
            value.Add(_IMAGE_ID_PROPERTY_NAME, ImageId);
        }

        [Obsolete]
        public override void FromObject(Hashtable value)
        {
            // If the entry is missing the Hashtable indexer returns null, and ImageId becomes null
            // without an error.
            ImageId = (string) value[_IMAGE_ID_PROPERTY_NAME];
            base.FromObject(value);
        }
    }
}
