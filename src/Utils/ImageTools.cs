using System;
using System.IO;
using TelneMex.Core.Data;
using UnityEngine;

namespace TelneMex.Utils
{
    public static class ImageTools
    {
        /// <summary>
        /// Stores the picture of a file in the container under the id of its bytes (with makeThumbnail also a
        /// copy fitted into the thumbnail size, under "thumb-" + id); done(id, thumbnail id or null) or failed(text)
        /// are called on the main thread.
        /// </summary>
        public static void ImportImage(IContainer container, Uri file, Action<string, string> done, Action<string> failed, bool makeThumbnail)
        {
            TaskUtil.RunInBackground(() =>
            {
                try
                {
                    var bytes = File.ReadAllBytes(file.LocalPath);
                    var texture = new Texture2D(2, 2);
                    if (!texture.LoadImage(bytes))
                    {
                        TaskUtil.RunInMainThread(() => failed("Can't read the image " + Path.GetFileName(file.LocalPath)));
                        return;
                    }

                    // A picture stored before stays the one cached instance its elements show (compared with ==).
                    var id = bytes.ComputeObjectId();
                    if (!container.Contains<Texture2D>(id))
                    {
                        container.Put(texture, id);
                    }

                    string thumbnailId = null;
                    if (makeThumbnail)
                    {
                        thumbnailId = "thumb-" + id;
                        container.Put(FitInto(texture, Constants.THUMBNAIL_WIDTH, Constants.THUMBNAIL_HEIGHT), thumbnailId);
                    }

                    TaskUtil.RunInMainThread(() => done(id, thumbnailId));
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    TaskUtil.RunInMainThread(() => failed("Can't import the image " + Path.GetFileName(file.LocalPath)));
                }
            });
        }

        /// <summary>
        /// A copy scaled to fit into width x height, keeping the ratio (nearest pixel).
        /// </summary>
        private static Texture2D FitInto(Texture2D source, int width, int height)
        {
            var scale = Mathf.Min((float) width / source.width, (float) height / source.height);
            var w = Mathf.Max(1, Mathf.RoundToInt(source.width * scale));
            var h = Mathf.Max(1, Mathf.RoundToInt(source.height * scale));
            var from = source.GetPixels32();
            var pixels = new Color32[w * h];
            for (var y = 0; y < h; y++)
            {
                for (var x = 0; x < w; x++)
                {
                    pixels[y * w + x] = from[Mathf.Min(source.height - 1, (int) (y / scale)) * source.width + Mathf.Min(source.width - 1, (int) (x / scale))];
                }
            }

            var result = new Texture2D(w, h);
            result.SetPixels32(pixels);
            result.Apply();
            return result;
        }
    }
}
