// Stand-in for the Unity engine's Resources, TextAsset and ScriptableObject, headless. Resources.Load
// reads the checkout's Resources/ folder (path without extension, as in Unity; a loaded asset is kept
// and given again). The plain data forms, by the asked type:
// - TextAsset: any file, e.g. Resources/SlideTextEffects/effect_slide.txt (text and bytes);
// - Texture2D: a .png or .jpg file;
// - AnimationClip: a .anim file holding JSON {"name": "Fade", "length": 1.5};
// - a ScriptableObject subclass: a .asset file holding its serialized fields as JsonUtility JSON, where a
//   field of an asset type (AnimationClip, Texture2D, TextAsset, ...) holds the Resources path of that asset.
// Resources.Load(path) without a type gives the image, clip or text asset that the extension implies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] _bytes = new byte[0];

        public TextAsset() { }

        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text => Encoding.UTF8.GetString(_bytes);

        public byte[] bytes => _bytes;

        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> Loaded = new Dictionary<(string, Type), Object>();

        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            lock (Loaded)
            {
                var key = (path, systemTypeInstance);
                if (Loaded.TryGetValue(key, out var cached) && cached != null) return cached;
                Object asset = null;
                foreach (var file in Files(path))
                {
                    asset = Read(file, systemTypeInstance);
                    if (asset != null) break;
                }
                if (asset != null) Loaded[key] = asset;
                return asset;
            }
        }

        private static IEnumerable<string> Files(string path)
        {
            var full = Path.Combine(Application.Root, "Resources", path ?? "");
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return Enumerable.Empty<string>();
            var name = Path.GetFileName(full);
            return Directory.GetFiles(dir, name + "*", new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive })
                .Where(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase)
                            || Path.GetFileName(f).Equals(name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f);
        }

        private static Object Read(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset = null;
            if (ImageExtensions.Contains(ext) && type.IsAssignableFrom(typeof(Texture2D)))
            {
                var texture = new Texture2D(2, 2);
                if (texture.LoadImage(File.ReadAllBytes(file))) asset = texture;
            }
            else if (ext == ".anim" && type.IsAssignableFrom(typeof(AnimationClip)))
            {
                var json = JObject.Parse(File.ReadAllText(file));
                asset = new AnimationClip((string)json["name"] ?? Path.GetFileNameWithoutExtension(file), (float?)json["length"] ?? 0f);
            }
            else if (ext == ".asset" && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                asset = so;
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            if (asset != null && asset.name == "") asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }
    }
}
