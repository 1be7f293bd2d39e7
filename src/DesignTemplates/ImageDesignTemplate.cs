/*
 * Image design template that carries a texture and its ImageTransform, plus an ImageId naming the
 * stored texture it links to. ToObject writes the base fields and, when there is a texture, an
 * Image sub-table holding the PNG bytes as Base64 along with the width and height, followed by the
 * transform's own keys. FromObject reverses this when the Image key is present. ImageId is neither
 * written nor read by these two methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelneMex.Templates;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.DesignTemplates
{
    [Obsolete]
    public class ImageDesignTemplate : DesignTemplate
    {
        private const string _IMAGE_ROOT_PROPERTY_NAME = "Image";
        private const string _IMAGE_RAW_PROPERTY_NAME = "Raw";
        private const string _IMAGE_WIDTH_PROPERTY_NAME = "Width";
        private const string _IMAGE_HEIGHT_PROPERTY_NAME = "Height";
        
        private const string _NAME = "Custom Theme";

        #region Ctor & Dtor

        public ImageDesignTemplate() : 
            base(_NAME)
        {}

        #endregion
        
        #region Overrides of DesignTemplate
        
        // ReSharper disable once InconsistentNaming
        public override PatternType Type => PatternType.Image;
        #endregion

        #region Properties
        
        // ReSharper disable once InconsistentNaming
        public Texture2D Image { get; private set; }
        public ImageTransform Size { get; private set; }
        public string ImageId { get; set; }

        /// <summary>
        /// Always yields exactly one pair, even when ImageId is null.
        /// </summary>
        public override IEnumerable<KeyValuePair<object, Type>> LinkedResources =>
            new[] { new KeyValuePair<object, Type>(ImageId, typeof(Texture2D)) };
        #endregion

        #region Serialize

        [Obsolete]
        public override void ToObject(ref Hashtable value)
        {
            base.ToObject(ref value);
            
            if (Image == null)
            {
                return;
            }
            
            var imageObject = new Hashtable();
            
            // Re-encoding means the stored bytes are PNG whatever format the texture was first
            // loaded from.
            var imageData = Image.EncodeToPNG();
            var imageString = Convert.ToBase64String(imageData);

            imageObject.Add(_IMAGE_RAW_PROPERTY_NAME, imageString);
            imageObject.Add(_IMAGE_WIDTH_PROPERTY_NAME, Image.width);
            imageObject.Add(_IMAGE_HEIGHT_PROPERTY_NAME, Image.height);

            value.Add(_IMAGE_ROOT_PROPERTY_NAME, imageObject);
            
            // The transform writes into the same top-level table, not into the Image sub-table.
            Size.toObject(ref value);
        }

        [Obsolete]
        public override void FromObject(Hashtable value)
        {
            if (value == null)
            {
                return;
            }
            
            // Without an Image key, the texture and transform keep their current values.
            if (value[_IMAGE_ROOT_PROPERTY_NAME] != null)
            {
                // The nested value is read as a Dictionary<string, object>, the shape of parsed
                // JSON, rather than as the Hashtable that ToObject writes.
                var imageObject = value[_IMAGE_ROOT_PROPERTY_NAME] as Dictionary<string, object>;
                
                var rawImageString = imageObject[_IMAGE_RAW_PROPERTY_NAME].ToString();
                var imageData = Convert.FromBase64String(rawImageString);
                
                Image = new Texture2D(
                    Convert.ToInt32(imageObject[_IMAGE_WIDTH_PROPERTY_NAME].ToString()),
                    Convert.ToInt32(imageObject[_IMAGE_HEIGHT_PROPERTY_NAME].ToString())
                );
                
                // LoadImage decodes the PNG and resizes the texture to the image's own size, so
                // the stored width and height only set the size it starts with.
                Image.LoadImage(imageData);
                Image.Apply();
                
                var imageTransform = new ImageTransform();
                imageTransform.fromObject(value);
                Size = imageTransform;
            }
            
            base.FromObject(value);
        }
        #endregion
    }
}
