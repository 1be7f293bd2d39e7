/*
 * Writes a Texture2D as PNG bytes and reads image bytes back into a new texture through Unity's
 * LoadImage.
 */
using System;
using System.IO;
using UnityEngine;

namespace TelneMex.Core.Data
{
    /// <summary>
    /// Stores a Texture2D as a PNG file.
    /// </summary>
    public class TextureFormatter : IFormatter
    {
        public string GetPreferredExtension(Type type)
        {
            return "png";
        }

        public void Serialize(Stream stream, object value, Type type)
        {
            // A value that is not a Texture2D makes this cast throw InvalidCastException.
            var bytes = ((Texture2D) value).EncodeToPNG();
            stream.Write(bytes, 0, bytes.Length);
        }

        public TValue Deserialize<TValue>(Stream stream, Type type)
        {
            using (var memory = new MemoryStream())
            {
                // LoadImage needs the whole file as one byte array, so the stream is copied to
                // memory first.
                stream.CopyTo(memory);
                // The 2x2 size is a placeholder, because LoadImage resizes the texture to the
                // image it loads.
                var texture = new Texture2D(2, 2);
                texture.LoadImage(memory.ToArray());
                return (TValue) (object) texture;
            }
        }
    }
}
