// Stand-in for StrangeIoC (strange.extensions.implicitBind): binds the classes of the given
// namespaces (and their sub-namespaces) that carry the game's global [Implements] attribute (found
// by name, its DefaultInterface, Name, Scope and IsSingleton read by reflection). A class is bound
// under its DefaultInterface, or under itself when it has none or does not implement it; CROSS_CONTEXT
// bindings go to the cross-context binder. A type and name that already have a binding keep it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;

namespace strange.extensions.implicitBind
{
    public interface IImplicitBinder
    {
        void ScanForAnnotatedClasses(params string[] usingNamespaces);
    }

    public class ImplicitBinder : IImplicitBinder
    {
        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public void ScanForAnnotatedClasses(params string[] usingNamespaces)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                foreach (var type in LoadableTypes(assembly))
                {
                    if (type.Namespace == null || !type.IsClass || type.IsAbstract || type.ContainsGenericParameters) continue;
                    if (!usingNamespaces.Any(ns => type.Namespace == ns || type.Namespace.StartsWith(ns + ".", StringComparison.Ordinal))) continue;
                    var attributes = type.GetCustomAttributes(false).Where(a => a.GetType().Name == "Implements").ToArray();
                    if (attributes.Length > 0) Bind(type, attributes);
                }
            }
        }

        private void Bind(Type type, object[] attributes)
        {
            // Attributes with the same name, scope and lifetime share one binding (one singleton).
            var groups = attributes.Select(a => new
                {
                    key = Read<Type>(a, "DefaultInterface"),
                    name = Read<object>(a, "Name"),
                    scope = Read<InjectionBindingScope>(a, "Scope"),
                    single = ReadSingleton(a),
                })
                .GroupBy(x => new { x.name, x.scope, x.single });
            foreach (var group in groups)
            {
                var keys = group.Select(x => x.key != null && x.key.IsAssignableFrom(type) ? x.key : type)
                                .Distinct()
                                .Where(k => !IsBound(k, group.Key.name))
                                .ToArray();
                if (keys.Length == 0) continue;
                var binding = injectionBinder.Bind(keys[0]);
                for (int i = 1; i < keys.Length; i++) binding.Bind(keys[i]);
                binding.To(type);
                if (group.Key.name != null) binding.ToName(group.Key.name);
                if (group.Key.single) binding.ToSingleton();
                if (group.Key.scope == InjectionBindingScope.CROSS_CONTEXT) binding.CrossContext();
            }
        }

        private bool IsBound(Type key, object name)
        {
            var binder = injectionBinder as InjectionBinder;
            return binder != null && binder.GetBinding(key, name) != null;
        }

        private static T Read<T>(object attribute, string property)
        {
            var p = attribute.GetType().GetProperty(property);
            var v = p == null ? null : p.GetValue(attribute);
            return v is T t ? t : default(T);
        }

        private static bool ReadSingleton(object attribute)
        {
            var p = attribute.GetType().GetProperty("IsSingleton");
            return p == null || !(p.GetValue(attribute) is bool b) || b;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
