// Stand-in for Fabric Crashlytics (Fabric.Crashlytics): keeps the keys and user id it is given and
// writes every log line and key to the console, as a crash reporter's breadcrumbs would be kept.
using System;
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        static readonly Dictionary<string, string> keys = new Dictionary<string, string>();

        /// <summary>The custom keys set so far (the last value of each key).</summary>
        public static IReadOnlyDictionary<string, string> Keys { get { return keys; } }
        public static string UserIdentifier { get; private set; }

        public static void Log(string message)
        {
            Console.WriteLine("[Crashlytics] " + message);
        }

        public static void SetKeyValue(string key, string value)
        {
            keys[key] = value;
            Console.WriteLine("[Crashlytics] key " + key + " = " + value);
        }

        public static void SetUserIdentifier(string identifier)
        {
            UserIdentifier = identifier;
            Console.WriteLine("[Crashlytics] user id " + identifier);
        }
    }
}
