using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Fills the configurable properties of an object (those marked with ConfigProperty or
    /// ConfigJsonProperty) from the fetched configs. The key is the attribute's Key, else the
    /// property's name. JSON properties are deserialized; the others are CSV tables: an array
    /// gets one object a row, a dictionary is keyed by the "id" column (or by a key object made
    /// from the columns when its key type is a class or struct), and a string takes the text as it
    /// is. Properties are filled in
    /// Priority order; once all are filled, the post-processors of the filled ones run in the same
    /// order (a post-processor may read the other properties of its object). A key with no config
    /// leaves the property as it is; a config that fails to parse is logged and skipped.
    /// </summary>
    public class ConfigTypeFiller
    {
        [Inject(FetcherOrigin.Fetcher)]
        public IConfigFetcher Fetcher { get; set; }

        public PostProcessorsFactory PostProcessorsFactory { get; set; } = new PostProcessorsFactory();

        private readonly ConfigPropertyFiller jsonFiller = new JsonConfigPropertyFiller();
        private readonly ConfigPropertyFiller arrayFiller = new ArrayConfigPropertyFiller();
        private readonly ConfigPropertyFiller dictionaryFiller = new DictionaryConfigPropertyFiller();
        private readonly ConfigPropertyFiller compositeKeyDictionaryFiller = new DictionaryWithCompositeKeyConfigPropertyFiller();

        public void Fill(object configurable)
        {
            if (configurable == null || Fetcher == null)
                return;

            var properties = configurable.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Select(p => (property: p, attribute: p.GetCustomAttribute<ConfigPropertyAttribute>(true)))
                .Where(p => p.attribute != null)
                .OrderBy(p => p.attribute.Priority);

            var filled = new List<(PropertyInfo property, ConfigPropertyAttribute attribute, string key)>();
            foreach (var (property, attribute) in properties)
            {
                string key = attribute.Key ?? property.Name;
                string text = attribute.IsMultiConfig ? Fetcher.GetMultiConfigOf(key) : Fetcher.GetConfigOf(key);
                if (string.IsNullOrEmpty(text))
                    continue;

                try
                {
                    if (property.PropertyType == typeof(string) && !(attribute is ConfigJsonPropertyAttribute))
                        property.SetValue(configurable, text);
                    else
                        FillerFor(property, attribute).Fill(configurable, property, text);
                    filled.Add((property, attribute, key));
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Cannot apply config '{0}' to {1}.{2}: {3}", key, configurable.GetType().Name, property.Name, e);
                }
            }

            foreach (var (property, attribute, key) in filled)
            {
                try
                {
                    PostProcessorsFactory.Create(attribute.PostProcessor ?? typeof(EmptyPostProcessor)).Process(configurable, property);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Cannot apply config '{0}' to {1}.{2}: {3}", key, configurable.GetType().Name, property.Name, e);
                }
            }
        }

        private ConfigPropertyFiller FillerFor(PropertyInfo property, ConfigPropertyAttribute attribute)
        {
            if (attribute is ConfigJsonPropertyAttribute)
                return jsonFiller;

            var type = property.PropertyType;
            if (type.IsArray)
                return arrayFiller;

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var keyType = type.GetGenericArguments()[0];
                bool simpleKey = keyType.IsPrimitive || keyType.IsEnum || keyType == typeof(string);
                return simpleKey ? dictionaryFiller : compositeKeyDictionaryFiller;
            }

            return jsonFiller;
        }
    }
}
