/*
 * Base for template elements stored in a Hashtable. ToObject adds the element's type name and its
 * angle to a table. FromObject reads back only the angle.
 */
using System;
using System.Collections;

namespace TelneMex.SlideElements
{
    /// <summary>
    /// An element of a design template, stored as a Hashtable.
    /// </summary>
    [Serializable]
    public abstract class SlideElement
    {
        private const string _TYPE_PROPERTY_NAME = "Type";
        private const string _ANGLE_PROPERTY_NAME = "Angle";

        public abstract SlideElementType Type { get; }

        public float Angle { get; set; }

        [Obsolete]
        public virtual void ToObject(ref Hashtable value)
        {
            // Hashtable.Add throws if the key is already present, so the table passed in must not
            // hold Type or Angle yet.
            value.Add(_TYPE_PROPERTY_NAME, Type.ToString());
            value.Add(_ANGLE_PROPERTY_NAME, Angle);
        }

        [Obsolete]
        public virtual void FromObject(Hashtable value)
        {
            // A missing Angle key gives null, which Convert.ToSingle turns into 0.
            Angle = Convert.ToSingle(value[_ANGLE_PROPERTY_NAME]);
        }
    }
}
