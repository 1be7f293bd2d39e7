/*
 * Base for the stored data of slide elements. A new element gets a fresh GUID and Order -1. The
 * copy constructor keeps both values, so a copy still refers to the same element. ToJson starts
 * the table that subclasses extend with their own keys.
 */
using System;
using System.Collections;

namespace TelneMex.SlideElements
{
    /// <summary>
    /// The stored data of an element on a slide. An Order below 0 means "append on the slide".
    /// </summary>
    public abstract class BaseSlideElement
    {
        protected const string ID_PROPERTY_NAME = "ID";
        public const string TYPE_PROPERTY_NAME = "Type";

        protected BaseSlideElement()
        {
            UniqueIdentifier = Guid.NewGuid().ToString();
            Order = -1;
        }

        /// <summary>
        /// The identifier is copied, not regenerated, so the copy and its source serialize under
        /// the same ID.
        /// </summary>
        protected BaseSlideElement(BaseSlideElement source)
        {
            UniqueIdentifier = source.UniqueIdentifier;
            Order = source.Order;
        }

        public string UniqueIdentifier { get; protected set; }

        public int Order { get; set; }

        public abstract SlideElementType Type { get; }

        /// <summary>
        /// Only ID and Type are written here; Order is not part of the table. Type is virtual, so a
        /// subclass's value is the one stored.
        /// </summary>
        public virtual Hashtable ToJson()
        {
            return new Hashtable
            {
                { ID_PROPERTY_NAME, UniqueIdentifier },
                { TYPE_PROPERTY_NAME, Type.ToString() }
            };
        }
    }
}
