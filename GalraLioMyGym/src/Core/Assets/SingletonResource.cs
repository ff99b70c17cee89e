using System;
using UnityEngine;

namespace GalraLio.MyGym.Core.Assets
{
    /// <summary>
    /// Names the Resources path from which a SingletonResource subclass is loaded.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SingletonResourceAttribute : Attribute
    {
        public readonly string path;

        public SingletonResourceAttribute(string path)
        {
            this.path = path;
        }
    }

    /// <summary>
    /// A ScriptableObject asset of which the game uses one copy, loaded from Resources on first use
    /// from the path given by [SingletonResource] on the subclass (its type name when there is none).
    /// </summary>
    public abstract class SingletonResource<T> : ScriptableObject where T : SingletonResource<T>
    {
        private static T loaded;

        public static T instance
        {
            get
            {
                if (loaded == null)
                {
                    var attribute = (SingletonResourceAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(SingletonResourceAttribute));
                    var path = attribute != null ? attribute.path : typeof(T).Name;
                    loaded = Resources.Load<T>(path);
                    if (loaded == null)
                    {
                        Debug.LogError($"SingletonResource: no {typeof(T).Name} asset at Resources path '{path}'.");
                    }
                }

                return loaded;
            }
        }
    }
}
