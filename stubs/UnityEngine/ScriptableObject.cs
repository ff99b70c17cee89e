// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data object made with
// CreateInstance (Awake and OnEnable are sent as Unity does) and kept among the live objects.
// As Unity's loading does, its serialized fields of text, array or list type start empty and
// those of a plain [Serializable] class type start as a new instance, never null.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine.Headless;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in SafeTypes(a))
                    if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t))
                        return CreateInstance(t);
            return null;
        }
        static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = CreateUnawakened(type);
            Engine.AssetCreated(so);
            return so;
        }

        internal static ScriptableObject CreateUnawakened(Type type)
        {
            if (type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            FillEmptyFields(so, 0);
            Engine.RegisterAsset(so);
            return so;
        }

        /// <summary>Gives the serialized fields of o (public or [SerializeField], not [NonSerialized])
        /// that are null what Unity's loading gives: an empty text, array or list, or a new instance
        /// of a plain [Serializable] class, whose own fields get the same, as do the plain elements
        /// of arrays and lists.</summary>
        internal static void FillEmptyFields(object o, int depth)
        {
            if (o == null || depth > 7) return;
            for (var t = o.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    var ft = f.FieldType;
                    var v = f.GetValue(o);
                    if (v == null)
                    {
                        if (ft == typeof(string)) v = string.Empty;
                        else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) v = Activator.CreateInstance(ft);
                        else if (IsPlainSerializable(ft)) v = Activator.CreateInstance(ft, true);
                        else continue;
                        f.SetValue(o, v);
                    }
                    if (v is IList list)
                    {
                        foreach (var e in list)
                            if (e != null && IsPlainSerializable(e.GetType())) FillEmptyFields(e, depth + 1);
                    }
                    else if (IsPlainSerializable(ft) || (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.IsDefined(typeof(SerializableAttribute), false)))
                    {
                        FillEmptyFields(v, depth + 1);
                        if (ft.IsValueType) f.SetValue(o, v);
                    }
                }
        }

        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t)
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }
    }
}
