using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// Connects save components with the persistents that own them: a persistent implementing
    /// IPersistent&lt;T&gt; gets the component of type T on load and gives it back on save. Also
    /// keeps the names the component types are stored under (their SaveComponent attribute);
    /// types in this assembly are found by themselves, add-on types call Register.
    /// </summary>
    public class SaveInjector
    {
        private static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, string> namesByType = new Dictionary<Type, string>();
        private static bool assemblyScanned;

        public static void Register<T>() where T : IComponentSave
        {
            Register(typeof(T));
        }

        /// <summary>
        /// The save key of a component type, or null when the type has no SaveComponent attribute.
        /// </summary>
        public static string GetName(Type componentType)
        {
            lock (typesByName)
            {
                ScanAssembly();
                if (namesByType.TryGetValue(componentType, out var name))
                    return name;
            }

            Register(componentType);
            lock (typesByName)
            {
                return namesByType.TryGetValue(componentType, out var name) ? name : null;
            }
        }

        /// <summary>
        /// The component type stored under a save key, or null for an unknown key.
        /// </summary>
        public static Type GetType(string name)
        {
            lock (typesByName)
            {
                ScanAssembly();
                return typesByName.TryGetValue(name, out var type) ? type : null;
            }
        }

        private static void Register(Type type)
        {
            var attribute = type.GetCustomAttribute<SaveComponentAttribute>();
            if (attribute == null || type.IsAbstract)
            {
                return;
            }

            lock (typesByName)
            {
                typesByName[attribute.Name] = type;
                namesByType[type] = attribute.Name;
            }
        }

        private static void ScanAssembly()
        {
            if (assemblyScanned)
                return;
            assemblyScanned = true;

            Type[] types;
            try
            {
                types = typeof(SaveInjector).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            foreach (var type in types.Where(t => typeof(IComponentSave).IsAssignableFrom(t)))
            {
                Register(type);
            }
        }

        /// <summary>
        /// Hands every component the persistent asks for (its IPersistent&lt;T&gt; interfaces) to
        /// its Deserialize. False when one is missing from the save or refused.
        /// </summary>
        public bool TryInjectSaves(List<IComponentSave> components, IPersistent persistent)
        {
            bool success = true;
            foreach (var componentType in ComponentTypes(persistent))
            {
                var component = components?.FirstOrDefault(c => c != null && componentType.IsInstanceOfType(c));
                if (component == null)
                {
                    success = false;
                    continue;
                }

                var deserialize = typeof(IPersistent<>).MakeGenericType(componentType).GetMethod(nameof(IPersistent<IComponentSave>.Deserialize));
                if (!(bool)deserialize.Invoke(persistent, new object[] { component }))
                {
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// The component the persistent gives for the save (its first IPersistent&lt;T&gt;), or
        /// null for a persistent that saves nothing.
        /// </summary>
        public IComponentSave GetSave(IPersistent persistent)
        {
            var componentType = ComponentTypes(persistent).FirstOrDefault();
            if (componentType == null)
            {
                return null;
            }

            var serialize = typeof(IPersistent<>).MakeGenericType(componentType).GetMethod(nameof(IPersistent<IComponentSave>.Serialize));
            return (IComponentSave)serialize.Invoke(persistent, null);
        }

        private static IEnumerable<Type> ComponentTypes(IPersistent persistent)
        {
            return persistent.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPersistent<>))
                .Select(i => i.GetGenericArguments()[0]);
        }
    }
}
