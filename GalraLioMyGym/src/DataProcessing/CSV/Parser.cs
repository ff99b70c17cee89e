/*
 * Turns CSV text, either passed in or loaded as a text asset through Resources, into raw DataRow
 * records, object arrays, or dictionaries of objects, and also deserializes JSON with a custom
 * type binder. Every CSV path reads with the same CsvReader settings: a header row is required,
 * commas separate values, double quotes quote them, '#' marks comment lines, and all values are
 * trimmed. Each cell then goes through Unescape. The typed paths match header names to public
 * instance fields, and to methods marked with CSVNameAttribute, through PrepareFieldsMapping and
 * PrepareMethodsMapping. ParseLineToObject then builds one object per record and converts each
 * cell with ParseValue, while the Resource wrappers load the asset, log any failure with the
 * resource name and rethrow it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using LumenWorks.Framework.IO.Csv;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Logic.Configs;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Storables;
using TextAsset = UnityEngine.TextAsset;
using Resources = UnityEngine.Resources;
using System.Runtime.Serialization.Formatters;

namespace GalraLio.MyGym.DataProcessing.CSV
{
    /// <summary>Parses CSV data, using fields and methods of classes with specified attributes</summary>
    public class Parser : IConfigParser
    {
        /// <summary>Parses a CSV file contents into a raw data enumeration.</summary>
        /// <param name="text">Input CSV text</param>
        /// <returns>Enumeration of csv data rows.</returns>
        public IEnumerable<DataRow> ParseString(string text, bool useNull = false)
        {
            // ParseString is an iterator, so this check and all reading run only when enumeration
            // starts, not when the method is called.
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            // useNull only switches the reader's null-value argument between null and
            // string.Empty; every other reader setting matches the typed parsing paths.
            using (var reader = new StringReader(text))
            using (var csv = new CsvReader(reader, true, ',', '"', '"', '#', ValueTrimmingOptions.All, useNull ? null : string.Empty))
            {
                // The column count comes from the header line, and every record is read as exactly
                // that many cells.
                var fieldCount = csv.FieldCount;

                string[] keys = csv.GetFieldHeaders();
                if (keys == null)
                {
                    throw new ParseException("Not enough lines in file, missing headers line");
                }

                // Row indices count data records from 0, so the first record after the headers is
                // row 0; comment lines are skipped by the reader and not counted.
                int rowIdx = 0;
                while (csv.ReadNextRecord())
                {
                    // A fresh array per record is needed because each DataRow keeps the array it
                    // was given.
                    var entries = new string[fieldCount];
                    for (int i = 0; i < fieldCount; i++)
                    {
                        entries[i] = Unescape(csv[i]);
                    }
                    yield return new DataRow(rowIdx++, keys, entries);
                }
            }
        }

        /// <summary>Parses a CSV file contents into a dictionary.</summary>
        /// <param name="text"></param>
        /// <param name="T">Type of value objects to parse</param>
        /// <param name="TKey">Type of key objects to parse</param>
        /// <returns>Dictionary of parsed TKey-T objects.</returns>
        public Dictionary<TKey, T> ParseStringToDictionary<TKey, T>(string text) where T : new()
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            var type = typeof(T);

            // Values in the column whose header equals this name exactly (Array.IndexOf is
            // case-sensitive) become the dictionary keys.
            const string keyFieldName = "id";

            // DeclaredOnly leaves out members inherited from base classes, so only members
            // declared on T itself can be filled.
            FieldInfo[] fieldsInfo = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodInfo[] methodsInfo = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            // A type with neither public instance fields nor public instance methods is rejected
            // before any text is read.
            if ((fieldsInfo == null || fieldsInfo.Length == 0) && (methodsInfo == null || methodsInfo.Length == 0))
            {
                throw new ParseException(string.Format("No fields or methods in a type '{0}.{1}', type cannot be parsed",
                    type.Namespace, type.Name));
            }

            // Counting newlines only sizes the dictionary's starting capacity: for
            // "id,x\n1,a\n2,b\n" size is 3 for two records.
            var size = text.Count(x => x == '\n');

            using (var reader = new StringReader(text))
            using (var csv = new CsvReader(reader, true, ',', '"', '"', '#', ValueTrimmingOptions.All, null))
            {
                var fieldCount = csv.FieldCount;

                string[] keys = csv.GetFieldHeaders();
                if (keys == null)
                {
                    throw new ParseException("Not enough lines in a file, missing headers line");
                }

                // Position of the key column among the headers; with headers "name,id" it is 1.
                var keyFieldNameId = !string.IsNullOrEmpty(keyFieldName) ? Array.IndexOf(keys, keyFieldName) : 0;
                if (keyFieldNameId < 0)
                {
                    throw new ParseException(string.Format("No key fields with a name '{0}' in a file", keyFieldName));
                }

                var result = new Dictionary<TKey, T>(size);

                // Each mapping holds one entry per member, in the same order as fieldsInfo or
                // methodsInfo: the column index, or -1 when no header matches.
                int[] fieldsMapping = PrepareFieldsMapping(keys, fieldsInfo);
                int[] methodsMapping = PrepareMethodsMapping(keys, methodsInfo);

                var hasMappedFields = (fieldsMapping != null && fieldsMapping.Any(x => x >= 0));
                var hasMappedMethods = (methodsMapping != null && methodsMapping.Any(x => x >= 0));

                // At least one member must match a header; otherwise every object would stay at
                // its defaults, so the file is rejected.
                if (!hasMappedFields && !hasMappedMethods)
                {
                    throw new ParseException(string.Format("No mapped fields or methods in a type '{0}.{1}', type cannot be parsed",
                        type.Namespace, type.Name));
                }

                // One entries buffer is reused for every record, which works because the key and
                // the new object receive converted values before the next record overwrites the
                // buffer.
                var entries = new string[fieldCount];
                while (csv.ReadNextRecord())
                {
                    for (int i = 0; i < fieldCount; i++)
                    {
                        entries[i] = Unescape(csv[i]);
                    }
                    // An empty id cell makes ParseValue return null, and then either this cast
                    // (value-type key) or the dictionary insert (reference-type key) throws.
                    var key = (TKey)ParseValue(entries[keyFieldNameId], typeof(TKey));
                    // Indexer assignment, not Add, so a repeated id keeps the object built from
                    // the last row with that id.
                    result[key] = ParseLineToObject<T>(entries, fieldsInfo, fieldsMapping,
                        methodsInfo, methodsMapping);
                }

                return result;
            }
        }

        /// <summary>Parses JSON to an object.</summary>
        /// <param name="text"></param>
        /// <param name="T"></param>
        /// <returns>Parsed object.</returns>
        public T ParseJson<T>(string text)
        {
            // TypeNameHandling.Auto lets $type names in the JSON choose concrete types, and those
            // names are resolved through SaveGameSerializationBinder with
            // Serialization.saveGameTypeMapping. NullValueHandling.Ignore leaves members whose
            // JSON value is null at their constructed values.
            var settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple,
                NullValueHandling = NullValueHandling.Ignore,
                Binder = new SaveGameSerializationBinder(new DefaultSerializationBinder(), Serialization.saveGameTypeMapping)
            };

            settings.Binder = new SaveGameSerializationBinder(settings.Binder, Serialization.saveGameTypeMapping);
            settings.Converters.Add(new FeatureConfigConverter());

            return JsonConvert.DeserializeObject<T>(text, settings);
        }

        /// <summary>Parses settings string.</summary>
        public string ParseFromString(string input)
        {
            // Returns the input unchanged; no conversion is applied.
            return input;
        }

        /// <summary>Parses a CSV file contents into a dictionary with composite key.</summary>
        /// <param name="text"></param>
        /// <param name="T">Type of value objects to parse</param>
        /// <param name="TKey">Type of key objects to parse</param>
        /// <returns>Dictionary of parsed TKey-T objects.</returns>
        public Dictionary<TKey, T> ParseStringToDictionaryWithCompositeKey<TKey, T>(string text) where TKey : new() where T : new()
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            var type = typeof(T);
            var keyType = typeof(TKey);

            // Accepts reference types and structs that are neither primitive nor enum; for example
            // int and any enum are rejected here with a pointer to ParseStringToDictionary.
            if (!keyType.IsClass && (!keyType.IsValueType || keyType.IsPrimitive || keyType.IsEnum))
            {
                throw new ParseException(string.Format("Key type {0}.{1} must be either class type, or struct. " +
                    "For primitive or enum key types use ParseStringToDictionary().", keyType.Namespace, keyType.Name));
            }

            FieldInfo[] fieldsInfo = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodInfo[] methodsInfo = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            if ((fieldsInfo == null || fieldsInfo.Length == 0) && (methodsInfo == null || methodsInfo.Length == 0))
            {
                throw new ParseException(string.Format("No fields or methods in a value type '{0}.{1}', type cannot be parsed",
                    type.Namespace, type.Name));
            }

            // The key type is filled from the same header row as the value, so a key class with
            // fields a and b takes columns named a and b of each record.
            FieldInfo[] keyFieldsInfo = keyType.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodInfo[] keyMethodsInfo = keyType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            if ((keyFieldsInfo == null || keyFieldsInfo.Length == 0) && (keyMethodsInfo == null || keyMethodsInfo.Length == 0))
            {
                throw new ParseException(string.Format("No fields or methods in a key type '{0}.{1}', type cannot be parsed",
                    keyType.Namespace, keyType.Name));
            }

            var size = text.Count(x => x == '\n');

            using (var reader = new StringReader(text))
            using (var csv = new CsvReader(reader, true, ',', '"', '"', '#', ValueTrimmingOptions.All, null))
            {
                var fieldCount = csv.FieldCount;

                string[] keys = csv.GetFieldHeaders();
                if (keys == null)
                {
                    throw new ParseException("Not enough lines in a file, missing headers line");
                }

                var result = new Dictionary<TKey, T>(size);

                int[] fieldsMapping = PrepareFieldsMapping(keys, fieldsInfo);
                int[] methodsMapping = PrepareMethodsMapping(keys, methodsInfo);

                var hasMappedFields = (fieldsMapping != null && fieldsMapping.Any(x => x >= 0));
                var hasMappedMethods = (methodsMapping != null && methodsMapping.Any(x => x >= 0));

                if (!hasMappedFields && !hasMappedMethods)
                {
                    throw new ParseException(string.Format("No mapped fields or methods in a type '{0}.{1}', type cannot be parsed",
                        type.Namespace, type.Name));
                }

                var keyFieldsMapping = PrepareFieldsMapping(keys, keyFieldsInfo);
                var keyMethodsMapping = PrepareMethodsMapping(keys, keyMethodsInfo);

                var hasKeyMappedFileds = (keyFieldsMapping != null && keyFieldsMapping.Any(x => x >= 0));
                var hasKeyMappedMethods = (keyMethodsMapping != null && keyMethodsMapping.Any(x => x >= 0));

                // Key members must also match at least one header; otherwise every key would be a
                // default TKey.
                if (!hasKeyMappedFileds && !hasKeyMappedMethods)
                {
                    throw new ParseException(string.Format("No mapped fields or methods in a type '{0}.{1}', type cannot be parsed",
                        type.Namespace, type.Name));
                }

                var entries = new string[fieldCount];
                while (csv.ReadNextRecord())
                {
                    for (int i = 0; i < fieldCount; i++)
                    {
                        entries[i] = Unescape(csv[i]);
                    }
                    // A new key object is built per record, so lookup depends on TKey's Equals and
                    // GetHashCode: a class key without overrides makes every row its own entry,
                    // while a struct key compares field by field.
                    var key = ParseLineToObject<TKey>(entries, keyFieldsInfo, keyFieldsMapping, keyMethodsInfo, keyMethodsMapping);
                    // A later row with an equal key replaces the earlier value.
                    result[key] = ParseLineToObject<T>(entries, fieldsInfo, fieldsMapping, methodsInfo, methodsMapping);
                }

                return result;
            }
        }

        /// <summary>Parses a CSV file contents into a list.</summary>
        /// <param name="text"></param>
        /// <param name="T">Type of objects to parse</param>
        /// <returns>Array of parsed objects.</returns>
        public T[] ParseStringToObjects<T>(string text) where T : new()
        {
            // ToArray runs the lazy enumeration to its end here, so argument and parse errors
            // surface on this call and the reader is closed before it returns.
            return ParseStringToEnumerable<T>(text).ToArray();
        }

        /// <summary>Parses a CSV file contents into a enumerable.</summary>
        /// <param name="text"></param>
        /// <param name="T">Type of objects to parse</param>
        /// <returns>Enumerable of parsed objects.</returns>
        IEnumerable<T> ParseStringToEnumerable<T>(string text) where T : new()
        {
            // Lazy like ParseString: the null check, reflection and header checks run on the first
            // MoveNext, and each object is built only when the caller asks for it.
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            var type = typeof(T);

            FieldInfo[] fieldsInfo = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodInfo[] methodsInfo = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            if ((fieldsInfo == null || fieldsInfo.Length == 0) && (methodsInfo == null || methodsInfo.Length == 0))
            {
                throw new ParseException(string.Format("No fields or methods in a type '{0}.{1}', type cannot be parsed",
                    type.Namespace, type.Name));
            }

            using (var reader = new StringReader(text))
            using (var csv = new CsvReader(reader, true, ',', '"', '"', '#', ValueTrimmingOptions.All, null))
            {
                var fieldCount = csv.FieldCount;

                string[] keys = csv.GetFieldHeaders();
                if (keys == null)
                {
                    throw new ParseException("Not enough lines in a file, missing headers line");
                }

                int[] fieldsMapping = PrepareFieldsMapping(keys, fieldsInfo);
                int[] methodsMapping = PrepareMethodsMapping(keys, methodsInfo);

                var hasMappedFields = (fieldsMapping != null && fieldsMapping.Any(x => x >= 0));
                var hasMappedMethods = (methodsMapping != null && methodsMapping.Any(x => x >= 0));

                if (!hasMappedFields && !hasMappedMethods)
                {
                    throw new ParseException(string.Format("No mapped fields or methods in a type '{0}.{1}', type cannot be parsed",
                        type.Namespace, type.Name));
                }

                // Reusing one buffer is fine here too, since each yielded object already holds
                // converted copies of the cells.
                var entries = new string[fieldCount];
                while (csv.ReadNextRecord())
                {
                    for (int i = 0; i < fieldCount; i++)
                    {
                        entries[i] = Unescape(csv[i]);
                    }
                    yield return ParseLineToObject<T>(entries, fieldsInfo, fieldsMapping, methodsInfo, methodsMapping);
                }
            }
        }

        /// <summary>Parses a resource to a row enumeration and close result.</summary>
        /// <param name="resourceName">Resource name, without path and extension</param>
        /// <returns>Enumerable result, use it in "foreach" clause to load a resource.</returns>
        public IEnumerable<DataRow> ParseResource(string resourceName)
        {
            // The enumerator is created apart from the loop so that loading failures and row
            // failures are each logged with the resource name before they propagate.
            IEnumerator<DataRow> parseResult;
            try
            {
                // Runs only when the caller starts enumerating; a missing asset or empty text
                // raises ParseException, which the catch below logs and rethrows.
                var res = Resources.Load<TextAsset>(resourceName);
                if (res != null && res.text != null && res.text != string.Empty)
                {
                    parseResult = ParseString(res.text, false).GetEnumerator();
                }
                else
                {
                    throw new ParseException("Resource file not exists, cannot be loaded or empty.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Got exception while parsing resource '{0}': {1}.", resourceName, ex);
                throw;
            }

            // Disposing the inner enumerator also disposes its CsvReader and StringReader,
            // including when the caller leaves a foreach early.
            using (parseResult)
            {
                while (true)
                {
                    DataRow ret;
                    // C# does not allow yield return inside a try block that has a catch, so each
                    // row is fetched inside the try and yielded after it. Exceptions thrown while
                    // the caller handles a row are therefore not logged here.
                    try
                    {
                        if (!parseResult.MoveNext())
                        {
                            break;
                        }
                        ret = parseResult.Current;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogErrorFormat("Got exception while parsing resource '{0}': {1}.", resourceName, ex);
                        throw;
                    }
                    yield return ret;
                }
            }
        }

        /// <summary>Parses a resource to a single dictionary.</summary>
        /// <param name="resourceName">Resource name, without path and extension</param>
        /// <returns>Parsed result dictionary.</returns>
        public Dictionary<TKey, T> ParseResourceToDictionary<TKey, T>(string resourceName) where T : new()
        {
            // Not an iterator, so the asset is loaded and fully parsed during this call; throw;
            // rethrows the logged exception with its original stack trace.
            try
            {
			    var asset = Resources.Load<TextAsset>(resourceName);
                if (asset != null && asset.text != null && asset.text != string.Empty)
                {
                    return ParseStringToDictionary<TKey, T>(asset.text);
                }
                else
                {
                    throw new ParseException("Resource file not exists, cannot be loaded or empty.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Got exception while parsing resource '{0}': {1}.", resourceName, ex);
                throw;
            }
        }

        /// <summary>Parses s resource to a single dictionary with a composite key.</summary>
        /// <param name="resourceName">Resource name, without path and extension</param>
        /// <returns>Parsed result dictionary.</returns>
        public Dictionary<TKey, T> ParseResourceToDictionaryWithCompositeKey<TKey, T>(string resourceName) where TKey : new() where T : new()
        {
            try
            {
                // Same load, log and rethrow pattern as ParseResourceToDictionary, but the key
                // objects are built from several columns.
                var asset = Resources.Load<TextAsset>(resourceName);
                if (asset != null && asset.text != null && asset.text != string.Empty)
                {
                    return ParseStringToDictionaryWithCompositeKey<TKey, T>(asset.text);
                }
                else
                {
                    throw new ParseException("Resource file not exists, cannot be loaded or empty.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Got exception while parsing resource '{0}': {1}.", resourceName, ex);
                throw;
            }
        }

        /// <summary>Parsess a resource to a list and close result.</summary>
        /// <param name="resourceName">Resource name, without path and extension</param>
        /// <returns>Enumerable result, use it in "foreach" clause to load a resource.</returns>
        public IEnumerable<T> ParseResourceToObjects<T>(string resourceName) where T : new()
        {
            // Same deferred pattern as ParseResource, yielding typed objects from
            // ParseStringToEnumerable instead of raw rows.
            IEnumerator<T> parseResult;
            try
            {
                var res = Resources.Load<TextAsset>(resourceName);
                if (res != null && res.text != null && res.text != string.Empty)
                {
                    parseResult = ParseStringToEnumerable<T>(res.text).GetEnumerator();
                }
                else
                {
                    throw new ParseException("Resource file not exists, cannot be loaded or empty.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Got exception while parsing resource '{0}': {1}.", resourceName, ex);
                throw;
            }

            using (parseResult)
            {
                while (true)
                {
                    T ret;
                    try
                    {
                        if (!parseResult.MoveNext())
                        {
                            break;
                        }
                        ret = parseResult.Current;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogErrorFormat("Got exception while parsing resource '{0}': {1}.", resourceName, ex);
                        throw;
                    }
                    yield return ret;
                }
            }
        }


        #region Parsing implementation, common part for all parsing methods


        /// <summary>
        /// Each field is matched to the column whose header equals its CSVNameAttribute name, or
        /// its own name when it has none. For example, with headers [id, Cost], a field price
        /// marked CSVName("Cost") gets 1, and a field with no matching header gets -1.
        /// </summary>
        int[] PrepareFieldsMapping(string[] keys, FieldInfo[] fieldsInfo)
        {
            // prepare mapping
            int[] fieldsMapping = new int[fieldsInfo.Length];
            for (int i = 0; i < fieldsInfo.Length; i++)
            {
                var attr = (CSVNameAttribute)Attribute.GetCustomAttribute(fieldsInfo[i], typeof(CSVNameAttribute), true);
                var name = attr == null ? fieldsInfo[i].Name : attr.CSVName;
                fieldsMapping[i] = Array.IndexOf(keys, name);
            }
            return fieldsMapping;
        }

        /// <summary>
        /// Only methods carrying CSVNameAttribute take part; every other public method, such as a
        /// ToString override declared on T, gets -1 and is never invoked.
        /// </summary>
        int[] PrepareMethodsMapping(string[] keys, MethodInfo[] methodsInfo)
        {
            // prepare mapping
            int[] methodsMapping = new int[methodsInfo.Length];
            for (int i = 0; i < methodsInfo.Length; i++)
            {
                var attr = (CSVNameAttribute)Attribute.GetCustomAttribute(methodsInfo[i], typeof(CSVNameAttribute), true);
                if (attr != null)
                {
                    methodsMapping[i] = Array.IndexOf(keys, attr.CSVName);
                }
                else
                {
                    methodsMapping[i] = -1;
                }
            }
            return methodsMapping;
        }

        /// <summary>
        /// Builds one T from a record: fields are set first, then mapped methods are called, so a
        /// method sees the fields already set from the same row.
        /// </summary>
        T ParseLineToObject<T>(string[] lineEntries,
            FieldInfo[] fieldsInfo, int[] fieldsMapping, MethodInfo[] methodsInfo, int[] methodsMapping)
            where T : new()
        {
            // T is boxed once into obj so that, for struct types, every SetValue and Invoke acts
            // on the same instance and the final unboxing returns all changes.
            object obj = new T();

            if (fieldsMapping != null)
            {
                for (int i = 0; i < fieldsMapping.Length; i++)
                {
                    var fieldId = fieldsMapping[i];
                    // Members with no matching column (-1) are skipped.
                    if (fieldId >= 0 && fieldId < lineEntries.Length)
                    {
                        var fieldInfo = fieldsInfo[i];
                        var valueRaw = lineEntries[fieldId];

                        var value = ParseValue(valueRaw, fieldInfo.FieldType);

                        // A null result means an empty cell, so the field keeps the value new T()
                        // gave it.
                        if (value != null)
                            fieldInfo.SetValue(obj, value);
                    }
                }
            }

            if (methodsMapping != null)
            {
                for (int i = 0; i < methodsMapping.Length; i++)
                {
                    var methodId = methodsMapping[i];
                    if (methodId >= 0 && methodId < lineEntries.Length)
                    {
                        var methodInfo = methodsInfo[i];
                        var valueRaw = lineEntries[methodId];

                        var paramInfo = methodInfo.GetParameters();
                        // Only one-parameter methods are called, with the cell converted to that
                        // parameter's type; a marked method with zero or several parameters is
                        // skipped.
                        if (paramInfo.Length == 1)
                        {
                            var value = ParseValue(valueRaw, paramInfo[0].ParameterType);

                            // As with fields, an empty cell does not trigger the call.
                            if (value != null)
                                methodInfo.Invoke(obj, new object[] { value });
                        }
                    }
                }
            }

            return (T)obj;
        }

        /// <summary>
        /// Converts one cell to type t, trying the special cases in order before the general
        /// Convert.ChangeType; empty input returns null for every t, which callers treat as "keep
        /// the default".
        /// </summary>
        object ParseValue(string value, Type t)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            else if (t.IsEnum)
            {
                // Case-insensitive, so "Red" and "red" both parse; Enum.Parse also accepts numeric
                // text such as "2", and an unknown name throws ArgumentException.
                return Enum.Parse(t, value, true);
            }
            else if (t == typeof(String))
            {
                return value;
            }

                #region Workarounds for our DevOps and Documentation practices

            else if (t == typeof(bool))
            {
                bool result;
                // bool.TryParse takes "true" or "false" in any letter case. Any other text is read
                // as an integer where only values above zero mean true: "1" and "5" give true, "0"
                // and "-1" give false, and non-numeric text throws FormatException.
                if (!bool.TryParse(value, out result))
                {
                    int intValue = Convert.ToInt32(value);
                    result = intValue > 0;
                }
                return result;
            }
            else if (t == typeof(StorableType))
            {
                // Storable types are resolved by Storable.AsStorableType rather than by Convert.
                return Storable.AsStorableType(value);
            }
            else if (t == typeof(TimeSpan))
            {
                int days = 0;
                int hours = 0;
                int minutes = 0;
                int seconds = 0;

                // Accepts day, hour, minute and second parts in this order, each optional, with at
                // most one whitespace between them: "1d 2h 30m" gives 1 day and 2:30:00, and
                // "2h30s" gives 2:00:30.
                string spanPattern = @"^((?<days>\d+)d)?\s?((?<hours>\d+)h)?\s?((?<minutes>\d+)m)?\s?((?<seconds>\d+)s)?$";
                var regex = new Regex(spanPattern);
                Match match = regex.Match(value);
                if (match.Success && match.Groups.Count > 0)
                {
                    int index = regex.GroupNumberFromName("days");
                    if (index >= 0 && index < match.Groups.Count
                        && (match.Groups[index].Value != string.Empty))
                    {
                        days = Convert.ToInt32(match.Groups[index].Value);
                    }

                    index = regex.GroupNumberFromName("hours");
                    if (index >= 0 && index < match.Groups.Count
                        && (match.Groups[index].Value != string.Empty))
                    {
                        hours = Convert.ToInt32(match.Groups[index].Value);
                    }

                    index = regex.GroupNumberFromName("minutes");
                    if (index >= 0 && index < match.Groups.Count
                        && (match.Groups[index].Value != string.Empty))
                    {
                        minutes = Convert.ToInt32(match.Groups[index].Value);
                    }

                    index = regex.GroupNumberFromName("seconds");
                    if (index >= 0 && index < match.Groups.Count
                        && (match.Groups[index].Value != string.Empty))
                    {
                        seconds = Convert.ToInt32(match.Groups[index].Value);
                    }

                    // The TimeSpan constructor carries overflow into larger units, so "90m"
                    // becomes 1:30:00.
                    return new TimeSpan(days, hours, minutes, seconds);
                }
                else
                {
                    // Text without unit letters is read as a whole number of seconds, so "45"
                    // gives 0:00:45; text such as "1.5" that neither matches the pattern nor is an
                    // integer throws FormatException.
                    seconds = Convert.ToInt32(value);
                    return TimeSpan.FromSeconds(seconds);
                }
            }

            #endregion


            // Every other type, such as int, float or double, goes through Convert.ChangeType with
            // invariant number formatting, so "1.5" reads as one and a half whatever the device
            // culture; types that do not implement IConvertible throw InvalidCastException.
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture.NumberFormat);
        }


        /// <summary>
        /// Lets cells carry escaped characters, so the cell text a\tb becomes a, a tab, and b.
        /// </summary>
        string Unescape(string text)
        {
            // Regex.Unescape runs only when a backslash is present. Cells without one, and empty
            // cells the reader gives as null, are returned as they are.
            return text != null && text.IndexOf('\\') >= 0 ? Regex.Unescape(text) : text;
        }

        #endregion
    }
}
