// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, small key/value settings kept in the
// JSON file persistentDataPath/PlayerPrefs.json, written on Save() and on every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> s_Values;
        static string s_LoadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JToken> Values
        {
            get
            {
                var path = FilePath;
                if (s_Values == null || s_LoadedFrom != path)
                {
                    s_LoadedFrom = path;
                    s_Values = new Dictionary<string, JToken>();
                    if (File.Exists(path))
                    {
                        try
                        {
                            var o = JObject.Parse(File.ReadAllText(path));
                            foreach (var p in o.Properties()) s_Values[p.Name] = p.Value;
                        }
                        catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message); }
                    }
                }
                return s_Values;
            }
        }

        static void Set(string key, JToken value)
        {
            Values[key] = value;
            // Unlike this stub, Unity keeps changes in memory and writes them to disk only on
            // Save() or when the application quits.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }
        public static void SetString(string key, string value) { Set(key, new JValue(value)); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            JToken t;
            return Values.TryGetValue(key, out t) && t.Type == JTokenType.Integer ? t.Value<int>() : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            JToken t;
            return Values.TryGetValue(key, out t) && t.Type == JTokenType.String ? t.Value<string>() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            var o = new JObject();
            foreach (var p in Values) o[p.Key] = p.Value;
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, o.ToString(Formatting.Indented));
        }
    }
}
