/*
 * Attribute tagging remote-config properties with a key, a priority, a multi-config flag and a
 * post-processor type. The defaults are priority 1 and EmptyPostProcessor, and Key stays null
 * until set.
 */
using System;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    public class ConfigPropertyAttribute : Attribute
    {
        public const int DefaultPriority = 1;

        public ConfigPropertyAttribute()
        {
            Priority = DefaultPriority;
            PostProcessor = typeof(EmptyPostProcessor);
        }

        public int Priority { get; set; }
        public Type PostProcessor { get; set; }
        public string Key { get; set; }
        public bool IsMultiConfig { get; set; }
    }
}
