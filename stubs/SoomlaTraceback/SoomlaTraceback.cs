// Stand-in for SOOMLA Traceback (Soomla.Traceback): initialisation and user tags, logged to the
// console, and the NativeTracebackIntegration base that the game's integration descriptors derive
// from (they name native libraries, which a desktop build has none of).
using System;
using System.Collections.Generic;

namespace Soomla.Traceback
{
    public static class SoomlaTraceback
    {
        static readonly List<string> tags = new List<string>();

        public static bool Initialized { get; private set; }
        public static IReadOnlyList<string> Tags { get { return tags; } }

        public static void Initialize(string appKey, string userId)
        {
            Initialized = true;
            Console.WriteLine("[SoomlaTraceback] initialized for user " + userId);
        }

        public static void AddTags(IEnumerable<string> newTags)
        {
            foreach (var t in newTags)
                if (!tags.Contains(t)) tags.Add(t);
            Console.WriteLine("[SoomlaTraceback] tags: " + string.Join(", ", tags));
        }
    }

    /// <summary>Describes an ad network integration that ships as a native library.</summary>
    public abstract class NativeTracebackIntegration
    {
        public abstract string GetIntegrationName();
        public abstract string GetIntegrationDisplayName();
        public abstract string GetIntegrationVersion();
        public abstract string[] GetDependencies();
        public abstract string GetiOSClassName();
        public abstract string GetAndroidClassName();
    }
}
