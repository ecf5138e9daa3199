// Stand-in for Unity: Resources.Load, reading prefabs from Resources/<path>.json beside the program
// and giving a blank asset for any other file there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Object Load(string path) { return Load<Object>(path); }

        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T).IsAssignableFrom(typeof(GameObject)) && File.Exists(file + ".json"))
            {
                if (!prefabs.TryGetValue(path, out var prefab))
                {
                    using (var doc = JsonDocument.Parse(File.ReadAllText(file + ".json")))
                    {
                        prefab = Build(doc.RootElement, Path.GetFileName(path));
                    }
                    prefabs[path] = prefab;
                }
                return prefab as T;
            }
            var folder = Path.GetDirectoryName(file);
            if (typeof(T) == typeof(GameObject) || !Directory.Exists(folder) || !Directory.EnumerateFiles(folder, Path.GetFileName(file) + ".*").Any())
            {
                return null;
            }
            // When there is no .json prefab but another file of that name exists, this makes a
            // blank instance of T, so Load(path) gives a bare Object named after the file. Unity
            // would return the real asset, with its own type and content.
            var asset = (T)Activator.CreateInstance(typeof(T));
            asset.name = Path.GetFileName(path);
            return asset;
        }

        /// A prefab: name, tag, active, components (type names), text (its Text), onClick (its Button's listener), children.
        static GameObject Build(JsonElement e, string defaultName)
        {
            var g = new GameObject(Read(e, "name") ?? defaultName, false);
            g.tag = Read(e, "tag") ?? g.tag;
            g.active = !e.TryGetProperty("active", out var active) || active.GetBoolean();
            if (e.TryGetProperty("components", out var components))
            {
                foreach (var c in components.EnumerateArray())
                {
                    g.AddComponent(FindType(c.GetString()));
                }
            }
            if (e.TryGetProperty("text", out var text))
            {
                g.GetComponent<UI.Text>().text = text.GetString();
            }
            if (e.TryGetProperty("onClick", out var onClick))
            {
                g.GetComponent<UI.Button>().persistentCall = onClick.GetString();
            }
            if (e.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray())
                {
                    Build(child, "GameObject").transform.SetParent(g.transform);
                }
            }
            return g;
        }

        static string Read(JsonElement e, string key) { return e.TryGetProperty(key, out var v) ? v.GetString() : null; }

        static Type FindType(string name)
        {
            if (!types.TryGetValue(name, out var type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); } })
                    .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
                    ?? throw new ArgumentException("No component type " + name);
                types[name] = type;
            }
            return type;
        }
    }
}
