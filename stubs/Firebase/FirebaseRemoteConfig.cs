// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): the remote values are those of the
// JSON file named by MYGYM_REMOTE_CONFIG_PATH (an object of keys; a value that is no string is
// taken as its JSON text), read at each fetch and seen once activated; with no file named, a fetch
// brings nothing and every value comes from the defaults the game sets. A file that can't be read
// fails the fetch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum ValueSource { StaticValue, DefaultValue, RemoteValue }

    public class ConfigSettings
    {
        public bool IsDeveloperMode { get; set; }
    }

    public struct ConfigValue
    {
        readonly string value;

        internal ConfigValue(string value, ValueSource source)
        {
            this.value = value;
            Source = source;
        }

        public ValueSource Source { get; private set; }
        public string StringValue { get { return value ?? string.Empty; } }
        public IEnumerable<byte> ByteArrayValue { get { return Encoding.UTF8.GetBytes(StringValue); } }
        public bool BooleanValue
        {
            get
            {
                var s = StringValue.Trim().ToLowerInvariant();
                return s == "true" || s == "1" || s == "yes" || s == "y" || s == "on";
            }
        }
        public long LongValue { get { long l; return long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : 0L; } }
        public double DoubleValue { get { double d; return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0; } }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> fetched;
        static Dictionary<string, string> active = new Dictionary<string, string>();

        public static ConfigSettings Settings { get; set; } = new ConfigSettings();

        public static void SetDefaults(IDictionary<string, object> defaultValues)
        {
            foreach (var p in defaultValues)
                defaults[p.Key] = Convert.ToString(p.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>Completes at once with the values of the remote config file (none when no file is named).</summary>
        public static Task FetchAsync() { return FetchAsync(TimeSpan.FromHours(12)); }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            var values = new Dictionary<string, string>();
            var path = Environment.GetEnvironmentVariable("MYGYM_REMOTE_CONFIG_PATH");
            try
            {
                if (!string.IsNullOrEmpty(path))
                    using (var json = JsonDocument.Parse(File.ReadAllText(path)))
                        foreach (var p in json.RootElement.EnumerateObject())
                            values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
            }
            catch (Exception e)
            {
                return Task.FromException(new FirebaseException(1, "Remote config " + path + " not read: " + e.Message, e));
            }
            fetched = values;
            return Task.CompletedTask;
        }

        /// <summary>True once after each completed fetch: the fetched values become the active ones.</summary>
        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            fetched = null;
            return true;
        }

        public static IEnumerable<string> Keys { get { return defaults.Keys.Union(active.Keys).ToList(); } }

        public static IEnumerable<string> GetKeysByPrefix(string prefix)
        {
            return Keys.Where(k => string.IsNullOrEmpty(prefix) || k.StartsWith(prefix, StringComparison.Ordinal)).ToList();
        }

        public static ConfigValue GetValue(string key) { return GetValue(key, null); }

        public static ConfigValue GetValue(string key, string configNamespace)
        {
            string v;
            if (active.TryGetValue(key, out v)) return new ConfigValue(v, ValueSource.RemoteValue);
            return defaults.TryGetValue(key, out v) ? new ConfigValue(v, ValueSource.DefaultValue) : new ConfigValue(string.Empty, ValueSource.StaticValue);
        }
    }
}
