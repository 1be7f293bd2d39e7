/*
 * Holds a snapshot of a RectTransform's size, local position, anchors and z rotation. It can be
 * copied for undo and turned into a flat Hashtable of nine numbers and back.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TelneMex.EditingFrame
{
    /// <summary>
    /// Where an element sits on its slide: size, position, anchors and rotation.
    /// </summary>
    public class TransformData
    {
        /// <summary>
        /// Width and Height come from rect, which is the actual size and not sizeDelta.
        /// </summary>
        public float Width;
        public float Height;
        /// <summary>
        /// In degrees as read from localEulerAngles, in the range 0..360, so a rotation of -30
        /// reads back as 330.
        /// </summary>
        public float RotationAngleZ;
        public Vector2 RectPosition;
        public Vector2 MinAnchor;
        public Vector2 MaxAnchor;

        public TransformData()
        {
        }

        /// <summary>
        /// Every field is a float or a Vector2 struct, so the copy is fully independent of its
        /// source.
        /// </summary>
        public TransformData(TransformData source)
        {
            Width = source.Width;
            Height = source.Height;
            RotationAngleZ = source.RotationAngleZ;
            RectPosition = source.RectPosition;
            MinAnchor = source.MinAnchor;
            MaxAnchor = source.MaxAnchor;
        }

        public TransformData(RectTransform rectTransform)
        {
            Width = rectTransform.rect.width;
            Height = rectTransform.rect.height;
            RotationAngleZ = rectTransform.localEulerAngles.z;
            // The Vector3 local position is narrowed to a Vector2, which drops z.
            RectPosition = rectTransform.localPosition;
            MinAnchor = rectTransform.anchorMin;
            MaxAnchor = rectTransform.anchorMax;
        }

        /// <summary>
        /// The "ElementTransform" entry of a saved element.
        /// </summary>
        public Hashtable ToObject()
        {
            // These keys must match the ones FromObject reads.
            return new Hashtable
            {
                { "Width", Width }, { "Height", Height }, { "RotationAngleZ", RotationAngleZ },
                { "PositionX", RectPosition.x }, { "PositionY", RectPosition.y },
                { "MinAnchorX", MinAnchor.x }, { "MinAnchorY", MinAnchor.y },
                { "MaxAnchorX", MaxAnchor.x }, { "MaxAnchorY", MaxAnchor.y }
            };
        }

        public static TransformData FromObject(IDictionary value)
        {
            // Convert.ToSingle accepts a double or a long, as parsed JSON may supply, and a
            // missing key gives null, which converts to 0.
            float Get(string key) => Convert.ToSingle(value[key]);
            return new TransformData
            {
                Width = Get("Width"),
                Height = Get("Height"),
                RotationAngleZ = Get("RotationAngleZ"),
                RectPosition = new Vector2(Get("PositionX"), Get("PositionY")),
                MinAnchor = new Vector2(Get("MinAnchorX"), Get("MinAnchorY")),
                MaxAnchor = new Vector2(Get("MaxAnchorX"), Get("MaxAnchorY"))
            };
        }
    }
}
