// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): there is no remote service here, so
// a fetch completes with nothing new and every value comes from the defaults the game sets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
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
        static bool fetchedPending;

        public static ConfigSettings Settings { get; set; } = new ConfigSettings();

        public static void SetDefaults(IDictionary<string, object> defaultValues)
        {
            foreach (var p in defaultValues)
                defaults[p.Key] = Convert.ToString(p.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>Completes at once: no remote service answers, so nothing new is fetched.</summary>
        public static Task FetchAsync() { return FetchAsync(TimeSpan.FromHours(12)); }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            fetchedPending = true;
            return Task.CompletedTask;
        }

        /// <summary>True once after each completed fetch; the fetched set is empty, so the defaults stay.</summary>
        public static bool ActivateFetched()
        {
            bool had = fetchedPending;
            fetchedPending = false;
            return had;
        }

        public static IEnumerable<string> Keys { get { return defaults.Keys.ToList(); } }

        public static IEnumerable<string> GetKeysByPrefix(string prefix)
        {
            return defaults.Keys.Where(k => string.IsNullOrEmpty(prefix) || k.StartsWith(prefix, StringComparison.Ordinal)).ToList();
        }

        public static ConfigValue GetValue(string key) { return GetValue(key, null); }

        public static ConfigValue GetValue(string key, string configNamespace)
        {
            string v;
            return defaults.TryGetValue(key, out v) ? new ConfigValue(v, ValueSource.DefaultValue) : new ConfigValue(string.Empty, ValueSource.StaticValue);
        }
    }
}
