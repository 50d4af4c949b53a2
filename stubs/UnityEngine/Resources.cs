// Stand-in for Unity's Resources, TextAsset and Sprite: registered assets, text files under
// Assets/Resources, and blank placeholders for the art and sound that isn't shipped.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> sPlaceholders = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // A registered asset, else a text file Assets/Resources/<path>.<any extension>, else a placeholder.
        static Object Load(string path, Type type)
        {
            if (Host.sResources.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            string dir = Path.Combine("Assets", "Resources", Path.GetDirectoryName(path) ?? "");
            if ((type == typeof(TextAsset) || type == typeof(Object)) && Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    if (string.Equals(Path.GetFileNameWithoutExtension(file), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase))
                    {
                        return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                    }
                }
            }
            if (type == typeof(Object))
            {
                type = typeof(GameObject);
            }
            string key = type.Name + ":" + path;
            if (!sPlaceholders.TryGetValue(key, out Object blank) || !blank)
            {
                blank = sPlaceholders[key] = CreatePlaceholder(Path.GetFileName(path), type);
            }
            return blank;
        }

        static Object CreatePlaceholder(string name, Type type)
        {
            if (type == typeof(Sprite))
            {
                return Sprite.Blank(name);
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip(name, 44100, 1, false);   // a silent second
            }
            if (type == typeof(GameObject))
            {
                GameObject g = new GameObject(name) { mAsset = true };
                g.AddComponent<ParticleSystem>();
                return g;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }

        internal TextAsset(byte[] bytes) { this.bytes = bytes; }

        // The bytes as text; a byte order mark is dropped.
        public string text => new StreamReader(new MemoryStream(bytes)).ReadToEnd();
    }

    // rect is in pixels; bounds in world units (pixels / pixelsPerUnit) around the centre.
    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        // 100 x 100 pixels at 100 pixels per unit: a 1 x 1 world unit square.
        internal static Sprite Blank(string name) =>
            new Sprite { name = name, rect = new Rect(0, 0, 100, 100), pixelsPerUnit = 100 };
    }
}
