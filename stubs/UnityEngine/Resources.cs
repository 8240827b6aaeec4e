// Stand-in for UnityEngine.Resources: loads the game's assets by path (no extension).
// A TextAsset is read from Resources/<path>.<any extension> beside the program; a missing file
// gives null, as in the engine. Art (Sprite, Texture2D, Texture, AudioClip, Font, Material) is
// not written: a blank placeholder named after the last part of the path is given instead.
// Prefabs (GameObject or a component type) are not written either: they give null, as the
// engine does for a missing asset.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Type type = typeof(T);
            if (type == typeof(TextAsset))
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
                string file = Directory.Exists(folder)
                    ? Directory.GetFiles(folder, name + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
                    : null;
                return file == null ? null : (T)(Object)new TextAsset(name, File.ReadAllText(file));
            }
            if (type == typeof(Sprite)) return (T)(Object)new Sprite(name, new Texture2D(name, 1, 1));
            if (type == typeof(Texture2D) || type == typeof(Texture)) return (T)(Object)new Texture2D(name, 1, 1);
            if (type == typeof(AudioClip)) return (T)(Object)new AudioClip(name);
            if (type == typeof(Font)) return (T)(Object)new Font(name);
            if (type == typeof(Material)) return (T)(Object)new Material(name);
            return null;
        }
    }
}
