// Stand-in for the named child items that the scene files hold under each generic UI view: the
// items a view's code asks its UIGenericView for (genericView.SetText("txtTip", ...)), read from
// the string literals its compiled code passes to UIGenericView's alias methods, each made as a
// child object marked as an item (below its sub-view, where the code asks a sub-view for it, kept
// in a field or not; an alias may also be a text of an array that the class keeps in a field, as a
// tabbed list's tab names, then toggles of one group), with the components that the lookup for it
// asks for (save one whose result the code keeps to test, as an item may lack it: e.g. a tween the
// scene configures; a control, such as a button, is there).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace HeadlessPlayer
{
    internal static class ViewItems
    {
        private static readonly Dictionary<short, OpCode> Codes = typeof(OpCodes)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null))
            .ToDictionary(c => c.Value);

        /// <summary>True for a component that reaches its items through a UIGenericView.</summary>
        public static bool IsGenericView(Type component)
        {
            return component.GetProperty("genericView")?.PropertyType == typeof(UIGenericView);
        }

        /// <summary>Gives the view on go the items its class asks for that it does not have yet.</summary>
        public static void Make(GameObject go, Type component)
        {
            var view = go.GetComponent<UIGenericView>() ?? go.AddComponent<UIGenericView>();
            foreach (var item in Asked(component))
            {
                var parent = item.Owner == null ? view.transform : Find(view.transform, item.Owner) ?? view.transform;
                var child = Find(parent, item.Alias);
                if (child == null)
                {
                    // an item of a UI view is a UI object (a RectTransform), as the tutorial's frame around it reads
                    child = new GameObject(item.Alias, parent is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes).transform;
                    child.SetParent(parent, false);
                    if (!item.Types.Contains(typeof(UIGenericView))) child.gameObject.AddComponent<UIGenericViewItem>();
                }
                foreach (var type in item.Types)
                {
                    if (child.GetComponent(type) != null) continue;
                    // a base class made for an earlier call (a Selectable) gives way to the class asked now (its Button): one control
                    var made = child.GetComponents<Component>().FirstOrDefault(c => !(c is Transform) && c.GetType() != type && c.GetType().IsAssignableFrom(type));
                    if (made != null) UnityEngine.Object.DestroyImmediate(made);
                    if (IsGenericView(type)) Make(child.gameObject, type);
                    child.gameObject.AddComponent(type);
                }
                // The toggles named by one array are the view's tabs: one of them on at a time.
                if (item.Tab) child.GetComponent<UnityEngine.UI.Toggle>().group = view.GetComponent<UnityEngine.UI.ToggleGroup>() ?? view.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>();
            }
        }

        private static Transform Find(Transform parent, string name)
        {
            foreach (Transform child in parent)
                if (child.name == name) return child;
            return null;
        }

        private sealed class Item
        {
            public string Alias, Owner;
            public bool Tab;
            public readonly List<Type> Types = new List<Type>();
        }

        /// <summary>
        /// What the class's methods share through its fields: the sub-views kept in a field (by
        /// alias), the texts of an array kept in a field, and the components of the alias calls
        /// that take their alias from such an array (tabsGenericAliases).
        /// </summary>
        private sealed class Fields
        {
            public readonly Dictionary<(Module, int), string> SubViews = new Dictionary<(Module, int), string>();
            public readonly Dictionary<(Module, int), List<string>> Texts = new Dictionary<(Module, int), List<string>>();
            public readonly Dictionary<(Module, int), List<Type>> TextUses = new Dictionary<(Module, int), List<Type>>();
        }

        private static (Module, int) Key(FieldInfo field) => (field.Module, field.MetadataToken);

        /// <summary>The aliases asked for by the class, its game base classes and their nested classes.</summary>
        private static IEnumerable<Item> Asked(Type component)
        {
            var items = new List<Item>();
            var fields = new Fields();
            // Twice: the second walk knows the fields that a method other than the reading one sets.
            for (int pass = 0; pass < 2; pass++)
            {
                items.Clear();
                for (var type = component; type != null && type.Assembly == component.Assembly; type = type.BaseType)
                    foreach (var t in WithNested(type))
                        foreach (var method in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            Scan(method, items, fields);
            }
            foreach (var texts in fields.Texts)
                if (fields.TextUses.TryGetValue(texts.Key, out var types))
                    foreach (var text in texts.Value)
                    {
                        var item = new Item { Alias = text, Tab = types.Contains(typeof(UnityEngine.UI.Toggle)) };
                        item.Types.AddRange(types.Distinct());
                        items.Add(item);
                    }
            // Sub-views first, so their own items go below them.
            return items.OrderBy(i => i.Owner == null ? 0 : 1);
        }

        private static IEnumerable<Type> WithNested(Type type)
        {
            yield return type;
            foreach (var nested in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                foreach (var t in WithNested(nested)) yield return t;
        }

        /// <summary>
        /// Walks the method's code: a string loaded right after a UIGenericView is the alias of the
        /// next UIGenericView call taking an alias; that call's component lookups name the
        /// components of the item, and a call giving a UIGenericView makes the item a sub-view.
        /// </summary>
        private static void Scan(MethodBase method, List<Item> items, Fields fields)
        {
            var body = method.GetMethodBody();
            if (body == null) return;
            var il = body.GetILAsByteArray();
            var pending = new Stack<Item>();
            bool expect = false;
            string owner = null, literal = null, made = null;
            List<string> texts = null;
            var read = new List<(Module, int)>();
            for (int i = 0; i < il.Length;)
            {
                short value = il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i];
                OpCode code;
                if (!Codes.TryGetValue(value, out code)) return;
                i += code.Size;
                int operand = i + 4 <= il.Length ? BitConverter.ToInt32(il, i) : 0;
                i += OperandSize(code, il, i);

                Type produced = null;
                string subView = made;
                made = null;
                if (code == OpCodes.Ldstr)
                {
                    texts?.Add(method.Module.ResolveString(operand));
                    if (expect) pending.Push(new Item { Alias = method.Module.ResolveString(operand), Owner = owner });
                    else literal = method.Module.ResolveString(operand);
                    expect = false;
                    continue;
                }
                if (code == OpCodes.Newarr)
                {
                    texts = method.Module.ResolveType(operand, Generic(method.DeclaringType), Generic(method)) == typeof(string) ? new List<string>() : null;
                    continue;
                }
                if (code.OperandType == OperandType.InlineMethod)
                {
                    MethodBase called;
                    try { called = method.Module.ResolveMethod(operand, Generic(method.DeclaringType), Generic(method)); }
                    catch (ArgumentException) { continue; }
                    var info = called as MethodInfo;
                    produced = info?.ReturnType;
                    texts = null;
                    // A text handed to the view's own method that passes it on as an alias, or
                    // naming a child that the view takes a component from.
                    var passed = literal != null && called.DeclaringType?.Assembly == method.Module.Assembly ? PassedOn(called) : null;
                    if (literal != null && called.IsGenericMethod && called.Name == "GetComponentInChild" && called.DeclaringType?.Assembly == method.Module.Assembly)
                        passed = Components(info).ToList();
                    if (passed != null)
                    {
                        var item = new Item { Alias = literal };
                        item.Types.AddRange(passed);
                        items.Add(item);
                    }
                    literal = null;
                    if (called.DeclaringType == typeof(UIGenericView) && pending.Count > 0 &&
                        called.GetParameters().FirstOrDefault()?.ParameterType == typeof(string))
                    {
                        var item = pending.Pop();
                        made = item.Alias;
                        // A lookup whose result is kept in a local (to be tested) may find nothing,
                        // but a control (a button the view wires) is there; not one stored only to
                        // be returned (a branch to the return follows).
                        OpCode next = default;
                        var kept = i < il.Length && Codes.TryGetValue(il[i], out next) && next.Name.StartsWith("stloc", StringComparison.Ordinal);
                        int after = kept ? i + next.Size + OperandSize(next, il, i + next.Size) : il.Length;
                        if (after < il.Length && (il[after] == OpCodes.Br_S.Value || il[after] == OpCodes.Br.Value)) kept = false;
                        item.Types.AddRange(Components(info).Where(type => !kept || typeof(UnityEngine.UI.Selectable).IsAssignableFrom(type)));
                        items.Add(item);
                        if (produced == typeof(UIGenericView))
                        {
                            item.Types.Add(typeof(UIGenericView));
                            expect = true;
                            owner = item.Alias;
                            continue;
                        }
                    }
                    // An alias taken from an array of texts that the method read from a field.
                    else if (called.DeclaringType == typeof(UIGenericView) && pending.Count == 0 && read.Count > 0 &&
                        called.GetParameters().FirstOrDefault()?.ParameterType == typeof(string))
                        foreach (var field in read)
                        {
                            if (!fields.TextUses.TryGetValue(field, out var types)) fields.TextUses[field] = types = new List<Type>();
                            types.AddRange(Components(info));
                        }
                }
                else if (code.OperandType == OperandType.InlineField)
                {
                    FieldInfo field = null;
                    try { field = method.Module.ResolveField(operand, Generic(method.DeclaringType), Generic(method)); }
                    catch (ArgumentException) { }
                    produced = field?.FieldType;
                    if (field != null && (code == OpCodes.Stfld || code == OpCodes.Stsfld))
                    {
                        // A sub-view kept in a field, or an array of texts.
                        if (subView != null && produced == typeof(UIGenericView)) fields.SubViews[Key(field)] = subView;
                        if (texts != null && produced == typeof(string[])) fields.Texts[Key(field)] = texts;
                        texts = null;
                        continue;
                    }
                    if (field != null && produced == typeof(string[])) read.Add(Key(field));
                    if (field != null && produced == typeof(UIGenericView) && fields.SubViews.TryGetValue(Key(field), out var alias))
                    {
                        expect = true;
                        owner = alias;
                        continue;
                    }
                }
                else if (code.Name.StartsWith("ldloc", StringComparison.Ordinal))
                {
                    int index = code == OpCodes.Ldloc_S || code == OpCodes.Ldloca_S ? il[i - 1]
                        : code == OpCodes.Ldloc || code == OpCodes.Ldloca ? BitConverter.ToUInt16(il, i - 2)
                        : code.Name.Length > 6 ? code.Name[6] - '0' : -1;
                    if (index >= 0 && index < body.LocalVariables.Count) produced = body.LocalVariables[index].LocalType;
                }
                if (produced == typeof(UIGenericView))
                {
                    expect = true;
                    owner = null;
                }
            }
        }

        /// <summary>
        /// The components looked up by a method that passes its first text parameter, as the alias,
        /// to a UIGenericView alias method (e.g. BindBackgroundClick(string alias)); null if
        /// it does not.
        /// </summary>
        private static List<Type> PassedOn(MethodBase method)
        {
            var parameters = method.GetParameters();
            if (parameters.Length == 0 || parameters[0].ParameterType != typeof(string) || method.GetMethodBody() == null) return null;
            var il = method.GetMethodBody().GetILAsByteArray();
            var argument = method.IsStatic ? OpCodes.Ldarg_0 : OpCodes.Ldarg_1;
            bool view = false, alias = false;
            for (int i = 0; i < il.Length;)
            {
                short value = il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i];
                OpCode code;
                if (!Codes.TryGetValue(value, out code)) return null;
                i += code.Size;
                int operand = i + 4 <= il.Length ? BitConverter.ToInt32(il, i) : 0;
                i += OperandSize(code, il, i);
                Type produced = null;
                if (code.OperandType == OperandType.InlineMethod)
                {
                    MethodInfo called;
                    try { called = method.Module.ResolveMethod(operand, Generic(method.DeclaringType), Generic(method)) as MethodInfo; }
                    catch (ArgumentException) { called = null; }
                    if (alias && called != null && called.DeclaringType == typeof(UIGenericView)) return Components(called).ToList();
                    produced = called?.ReturnType;
                }
                else if (code.OperandType == OperandType.InlineField)
                {
                    try { produced = method.Module.ResolveField(operand, Generic(method.DeclaringType), Generic(method)).FieldType; }
                    catch (ArgumentException) { }
                }
                alias = view && code == argument;
                view = produced == typeof(UIGenericView);
            }
            return null;
        }

        private static Type[] Generic(Type type) => type != null && type.IsGenericType ? type.GetGenericArguments() : null;

        private static Type[] Generic(MethodBase method) => method.IsGenericMethod ? method.GetGenericArguments() : null;

        /// <summary>The components that a UIGenericView alias method looks up on the item.</summary>
        private static IEnumerable<Type> Components(MethodInfo called)
        {
            if (called == null) yield break;
            if (called.IsGenericMethod && called.Name.StartsWith("GetComponent", StringComparison.Ordinal))
            {
                var type = called.GetGenericArguments()[0];
                if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) yield return type;
                yield break;
            }
            var body = called.GetMethodBody();
            if (body == null) yield break;
            var il = body.GetILAsByteArray();
            for (int i = 0; i < il.Length;)
            {
                short value = il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i];
                OpCode code;
                if (!Codes.TryGetValue(value, out code)) yield break;
                i += code.Size;
                if (code.OperandType == OperandType.InlineMethod)
                {
                    var inner = called.Module.ResolveMethod(BitConverter.ToInt32(il, i)) as MethodInfo;
                    if (inner != null && inner.DeclaringType == typeof(UIGenericView) && inner.IsGenericMethod && inner.Name == "GetComponent")
                    {
                        var type = inner.GetGenericArguments()[0];
                        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) yield return type;
                    }
                }
                i += OperandSize(code, il, i);
            }
        }

        private static int OperandSize(OpCode code, byte[] il, int at)
        {
            switch (code.OperandType)
            {
                case OperandType.InlineNone: return 0;
                case OperandType.ShortInlineBrTarget:
                case OperandType.ShortInlineI:
                case OperandType.ShortInlineVar: return 1;
                case OperandType.InlineVar: return 2;
                case OperandType.InlineI8:
                case OperandType.InlineR: return 8;
                case OperandType.InlineSwitch: return 4 + 4 * BitConverter.ToInt32(il, at);
                default: return 4;
            }
        }
    }
}
