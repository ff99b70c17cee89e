/*
 * Keeps a flat name-to-value store of settings in memory and persists it as one indented JSON
 * object in the app's persistent data folder. Every getter and Set calls Load first, which reads
 * the file only on the first access. Getters swallow failures and return the caller's default. Set
 * marks the store changed, and TrySave, which GameCoreBase calls each LateUpdate, writes
 * everything back only after a change. Load and TrySave share one serializer setup, so values are
 * read back as the types they were written with.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters;

using UnityEngine;

namespace GalraLio.MyGym.Core
{
    public static class Settings
    {
        /// <summary>
        /// Set by Set and cleared by a successful Load or at the start of a save attempt; TrySave
        /// writes nothing while it is false.
        /// </summary>
        private static bool changed;
        /// <summary>
        /// Null until the first Load and never reset afterwards, so the file is read at most once
        /// per run, even if that read failed.
        /// </summary>
        private static Dictionary<string, object> settingsData;
        private static string settingsFileName_;

        private static readonly int initialCapacity = 64;

        private static void Init()
        {
            settingsData = new Dictionary<string, object>(initialCapacity);
        }

        /// <summary>
        /// Get file path where settings are stored. This is immutable.
        /// </summary>
        /// <returns>Absolute file path.</returns>
        private static string settingsPath
        {
            get
            {
                if (settingsFileName_ == null || settingsFileName_ == string.Empty)
                {
                    // Built once and cached: the persistent data path, then the platform
                    // separator, then the file name, which is why the format arguments appear in
                    // the order 0, 2, 1.
                    settingsFileName_ = string.Format("{0}{2}{1}", Application.persistentDataPath, FileSystem.ResourcePaths.Persistent.settings, Path.DirectorySeparatorChar);
                }

                return settingsFileName_;
            }
        }

        #region Getters and setters

        public static int GetInt(string name, int defaultValue = 0)
        {
            try
            {
                Load();

                object valueObject;

                if (settingsData.TryGetValue(name, out valueObject))
                {
                    // A non-numeric string, or a stored integer beyond the int range, throws here
                    // and falls through to the default; a stored 2.6 converts to 3.
                    return Convert.ToInt32(valueObject);
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }

        public static float GetSingle(string name, float defaultValue = 0)
        {
            try
            {
                Load();

                object valueObject;

                if (settingsData.TryGetValue(name, out valueObject))
                {
                    return Convert.ToSingle(valueObject);
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }

        public static bool GetBool(string name, bool defaultValue = false)
        {
            try
            {
                Load();

                object valueObject;

                if (settingsData.TryGetValue(name, out valueObject))
                {
                    return Convert.ToBoolean(valueObject);
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }

        public static string GetString(string name, string defaultValue = null)
        {
            try
            {
                Load();

                object valueObject;

                if (settingsData.TryGetValue(name, out valueObject))
                {
                    // Values of other types come back in their string form, so a stored true reads
                    // as "True".
                    return Convert.ToString(valueObject);
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }

        public static void Set(string name, object value)
        {
            // Loading first matters. If the dictionary were created without reading the file, a
            // later Load would see it as non-null and skip the file, and the next save would
            // replace the stored settings with this value alone.
            Load();

            if (settingsData.ContainsKey(name))
            {
                settingsData[name] = value;
            }
            else
            {
                settingsData.Add(name, value);
            }

            // The flag is set even when the value is unchanged, so the next TrySave rewrites the
            // file.
            changed = true;
        }

        #endregion

        /// <summary>
        /// Load setting from file if needed.
        /// May fail if settings file doesn't exist or can't be parsed.
        /// </summary>
        public static bool Load()
        {
            if (settingsData == null)
            {
                // The dictionary is created before reading, so a missing, malformed or partly read
                // file still counts as loaded, and later calls return true with whatever was read.
                Init();

                try
                {
                    if (File.Exists(settingsPath))
                    {
                        using (var fileStream = File.OpenText(settingsPath))
                        using (var jsonReader = new JsonTextReader(fileStream))
                        {
                            var serializer = new JsonSerializer();
                            SetCommonSerializerOptions(serializer);

                            // Read begining
                            if (jsonReader.Read() && jsonReader.TokenType == JsonToken.StartObject)
                            {
                                // Read properties
                                while (jsonReader.Read() && jsonReader.TokenType == JsonToken.PropertyName)
                                {
                                    // The loop stops at the first token that is not a property
                                    // name, normally the closing brace. Deserialize leaves the
                                    // reader on the last token of each value, so the next Read
                                    // lands on the following property.
                                    string name = (string)jsonReader.Value;

                                    object valueObject;

                                    if (jsonReader.Read())
                                    {
                                        valueObject = serializer.Deserialize(jsonReader);
                                    }
                                    else
                                    {
                                        valueObject = null;
                                    }

                                    // Empty names and null values are dropped, the same filter
                                    // TrySave applies. For a name repeated in the file the later
                                    // value wins, so {"a":1,"a":2} loads a as 2.
                                    if (name != null && name != string.Empty && valueObject != null)
                                    {
                                        if (settingsData.ContainsKey(name))
                                        {
                                            settingsData.Remove(name);
                                        }

                                        settingsData.Add(name, valueObject);
                                    }
                                }
                            }
                            else
                            {
                                Debug.LogErrorFormat("Loading settings from file '{0}' failed. Invalid start of settings file.", settingsPath);
                                // The store stays created but empty here, so this load is not
                                // retried during this run.
                                return false;
                            }
                        }

                        changed = false;

                        Debug.LogFormat("Loaded settings from file '{0}'.", settingsPath);

                        return true;
                    }
                }
                catch(Exception e)
                {
                    Debug.LogWarningFormat("Got exception while loading settings file '{0}'.\n{1}", settingsPath, e);
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        private static void SetCommonSerializerOptions(JsonSerializer serializer)
        {
            // Enums are written by name and null values are left out. Object values carry a type
            // name with a short assembly name, so Load can rebuild them as their own types.
            serializer.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
            serializer.NullValueHandling = NullValueHandling.Ignore;
            serializer.DefaultValueHandling = DefaultValueHandling.Ignore;
            serializer.TypeNameHandling = TypeNameHandling.Objects;
            serializer.TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple;
        }

        /// <summary>
        /// Save settings if have any changes
        /// </summary>
        /// <returns>True if there are no changes or we save it successfully.</returns>
        public static bool TrySave()
        {
            // An empty store is never written, so the existing file is left untouched.
            if(changed && settingsData != null && settingsData.Count > 0)
            {
                // The flag is cleared before writing, so if the write throws, the same changes are
                // not written again until another Set.
                changed = false;

                try
                {
                    using (StreamWriter sw = File.CreateText(settingsPath))
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        writer.Formatting = Formatting.Indented;
                        var serializer = new JsonSerializer();
                        SetCommonSerializerOptions(serializer);

                        writer.WriteStartObject();

                        foreach(var kvp in settingsData)
                        {
                            if(kvp.Key != null && kvp.Key != string.Empty && kvp.Value != null)
                            {
                                writer.WritePropertyName(kvp.Key);
                                serializer.Serialize(writer, kvp.Value);
                            }
                        }

                        writer.WriteEndObject();
                    }

                    Debug.LogFormat("Saved settings to file '{0}'.", settingsPath);

                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Got exception while saving settings file '{0}'.\n{1}", settingsPath, e);
                }
            }
            else
            {
                // Don't need to do anything here :)
                return true;
            }

            return false;
        }
    }
}
