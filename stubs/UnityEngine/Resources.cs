// Stand-in for the Unity engine (UnityEngine): Resources and TextAsset. Assets are read from the
// Resources root (env MYGYM_RESOURCES_PATH, else AppContext.BaseDirectory/Resources), named like
// Unity assets without extension: a TextAsset from a file of that path with any extension; a
// ScriptableObject of type T from "<path>.json", filled with Newtonsoft.Json (public fields and
// [SerializeField] private ones, as Unity serializes; a field the JSON leaves empty gets what
// Unity gives, see ScriptableObject; an asset it refers to may be written inside it as an
// object); art that is not there (sprites, prefabs, textures, materials, clips, meshes...) gives
// a blank placeholder object, and a missing TextAsset or ScriptableObject gives null, as in
// Unity; a prefab or another asset that the player stand-in puts at a path (AddPrefab, AddAsset)
// is given from there. A loaded asset is kept, so loading it again gives the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Headless;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary>
        /// A prefab of the build at a path (the player stand-in makes them, as the build's prefab
        /// files are not here): Load gives it, or for a component type its component, and LoadAll
        /// lists it in its folder.
        /// </summary>
        public static void AddPrefab(string path, GameObject prefab) { s_Prefabs[Clean(path)] = prefab; }

        /// <summary>
        /// An asset of the build at a path that is not a prefab (a ScriptableObject that refers to
        /// prefabs, which its JSON cannot): Load gives it for its type.
        /// </summary>
        public static void AddAsset(string path, Object asset) { s_Assets[Clean(path)] = asset; }

        /// <summary>The folder assets are read from.</summary>
        public static string Root
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("MYGYM_RESOURCES_PATH");
                return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "Resources") : env;
            }
        }

        /// <summary>Reads public fields and private [SerializeField] fields, as Unity's serializer does.</summary>
        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = base.GetSerializableMembers(objectType);
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.GetCustomAttribute(typeof(SerializeField)) != null) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !members.Contains(f))
                            members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                var f = member as FieldInfo;
                if (f != null && (f.IsPublic || f.GetCustomAttribute(typeof(SerializeField)) != null) && !f.IsDefined(typeof(NonSerializedAttribute), false))
                {
                    p.Readable = true;
                    p.Writable = true;
                    p.Ignored = false;
                }
                return p;
            }

            /// <summary>A ScriptableObject written inside an asset's JSON (an asset it refers to) is
            /// made as CreateInstance makes one, and its fields left empty get what Unity gives.</summary>
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (typeof(ScriptableObject).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                {
                    c.DefaultCreator = () => ScriptableObject.CreateUnawakened(objectType);
                    c.OnDeserializedCallbacks.Add((o, context) => ScriptableObject.FillEmptyFields(o, 0));
                }
                return c;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        /// <summary>Settings used to fill ScriptableObjects from JSON (also for the player stand-in).</summary>

        static string Clean(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        static string FindFile(string path, string extension)
        {
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            if (extension != null) return File.Exists(full + extension) ? full + extension : null;
            return Directory.GetFiles(dir, name + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Clean(path);
            var key = (path, systemTypeInstance);
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
            var o = LoadUncached(path, systemTypeInstance);
            if (o != null) s_Cache[key] = o;
            return o;
        }

        static Object LoadUncached(string path, Type type)
        {
            string name = Path.GetFileName(path);
            GameObject prefab;
            Object asset;
            if (s_Assets.TryGetValue(path, out asset)) return type.IsInstanceOfType(asset) ? asset : null;
            if (s_Prefabs.TryGetValue(path, out prefab))
                return type == typeof(GameObject) || type == typeof(Object) ? prefab : typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                var file = FindFile(path, null);
                if (file == null) return null;
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var file = FindFile(path, ".json");
                if (file == null) return null;
                var so = ScriptableObject.CreateUnawakened(type);
                if (so == null) return null;
                so.name = name;
                JsonConvert.PopulateObject(File.ReadAllText(file), so, s_Settings);
                ScriptableObject.FillEmptyFields(so, 0);
                Engine.AssetCreated(so);
                return so;
            }
            return Placeholder(type, name);
        }

        /// <summary>A blank stand-in for art that the headless player does not have.</summary>
        static Object Placeholder(Type type, string name)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = new GameObject(name, false, new Type[0], true);
                if (type == typeof(GameObject)) return go;
                return go.AddComponent(type);
            }
            Object o;
            if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(2, 2);
            else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Material)) o = new Material((Shader)null);
            else if (type.IsAbstract || type.IsInterface || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Clean(path);
            var dir = Path.Combine(Root, path);
            var result = new List<Object>();
            foreach (var n in s_Prefabs.Keys.Where(k => k.StartsWith(path + "/", StringComparison.Ordinal)).OrderBy(k => k, StringComparer.Ordinal))
            {
                var o = Load(n, systemTypeInstance);
                if (o != null) result.Add(o);
            }
            if (Directory.Exists(dir))
            {
                var names = Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                    .Where(f => !f.EndsWith(".meta"))
                    .Where(f => !typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) || f.EndsWith(".json"))
                    .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
                    .Select(f => f.Substring(0, f.Length - Path.GetExtension(f).Length))
                    .Distinct().OrderBy(f => f, StringComparer.Ordinal);
                foreach (var n in names)
                {
                    var o = Load(n, systemTypeInstance);
                    if (o != null) result.Add(o);
                }
            }
            else if (FindFile(path, null) != null)
            {
                var o = Load(path, systemTypeInstance);
                if (o != null) result.Add(o);
            }
            return result.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var req = new ResourceRequest();
            Engine.AtFrameStart(() =>
            {
                req.m_Asset = Load(path, type);
                req.Complete();
            });
            return req;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var k in s_Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToArray()) s_Cache.Remove(k);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
