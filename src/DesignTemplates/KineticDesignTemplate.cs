/*
 * Saves and loads a kinetic template's slides in the Hashtable form, with each slide reduced to
 * its background colour as an "r,g,b,a" string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TelneMex.DesignTemplates
{
    /// <summary>
    /// Template for kinetic presentations: slide n takes the background colour of Slides[n % count].
    /// </summary>
    [Obsolete]
    public class KineticDesignTemplate : DesignTemplate
    {
        /// <summary>
        /// ToObject and FromObject both use this key, so changing it makes earlier saves
        /// unreadable.
        /// </summary>
        private const string _SLIDES_PROPERTY_NAME = "Slides";

        public KineticDesignTemplate() : base("Kinetic")
        {
        }

        public override PatternType Type => PatternType.Kinetic;

        public IList<KineticSlide> Slides { get; set; } = new List<KineticSlide>();

        [Obsolete]
        public override void ToObject(ref Hashtable value)
        {
            base.ToObject(ref value);
            var slides = new List<object>();
            foreach (var slide in Slides)
            {
                // Color converts implicitly to Color32, so each channel is reduced to a byte and
                // fine precision is lost.
                slides.Add(SolidDesignTemplate.ColorToString(slide.BackgroundColor));
            }
            // Hashtable.Add throws if the key already exists, so the base ToObject must not write
            // "Slides".
            value.Add(_SLIDES_PROPERTY_NAME, slides);
        }

        [Obsolete]
        public override void FromObject(Hashtable value)
        {
            // The list is replaced rather than appended to, so loading twice does not duplicate
            // slides.
            Slides = new List<KineticSlide>();
            // A missing entry makes this loop throw, and an element that is not a string fails the
            // cast.
            foreach (var slide in (IList) value[_SLIDES_PROPERTY_NAME])
            {
                Slides.Add(new KineticSlide { BackgroundColor = SolidDesignTemplate.ColorFromString((string) slide) });
            }
            base.FromObject(value);
        }

        [Serializable]
        public class KineticSlide
        {
            public Color BackgroundColor;
        }
    }
}
