// Stand-in for StrangeIoC (strange.extensions.injector.impl): builds instances for bindings and fills
// [Inject] properties and fields (public or not, also those declared in base classes), then calls the
// methods marked with the game's global [PostConstruct] attribute (found by name, ordered by its
// `priority`, base class first). Constructors: a parameterless one if there is one, otherwise the one
// with the most parameters, each parameter resolved from the binder by its type. A LazyInject<T>
// point gets a holder that fetches T on first use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public class Injector : IInjector
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private sealed class InjectionPoint
        {
            public MemberInfo member;
            public Type type;
            public object name;
        }

        private sealed class TypeInfoCache
        {
            public InjectionPoint[] points;
            public MethodInfo[] postConstructs;
        }

        private static readonly Dictionary<Type, TypeInfoCache> cache = new Dictionary<Type, TypeInfoCache>();
        private static readonly ConditionalWeakTable<object, object> injected = new ConditionalWeakTable<object, object>();

        public IInjectionBinder binder { get; set; }

        internal object Instantiate(InjectionBinding binding, Type key)
        {
            if (binding.hasValue)
            {
                if (binding.valueNeedsInjection)
                {
                    binding.valueNeedsInjection = false;
                    object seen;
                    if (!injected.TryGetValue(binding.value, out seen)) Inject(binding.value, false);
                }
                return binding.value;
            }
            if (binding.isSingleton && binding.singleton != null) return binding.singleton;

            var type = binding.concrete ?? key;
            if (type.IsInterface || type.IsAbstract || type.ContainsGenericParameters)
            {
                throw new InjectionException("The binding of " + key.FullName + (binding.name != null ? " named '" + binding.name + "'" : "") +
                                             " gives no concrete type or value to build (it would need " + type.FullName + ").");
            }
            var instance = Construct(type);
            if (binding.isSingleton) binding.singleton = instance;
            Inject(instance, false);
            return instance;
        }

        /// <summary>Builds an instance of type (constructor injection) without filling its members.</summary>
        internal object CreateInstance(Type type)
        {
            return Construct(type);
        }

        private object Construct(Type type)
        {
            // StrangeIoC uses public constructors only. It takes one marked [Construct], or else
            // the one with the fewest parameters. This stub ignores [Construct], also considers
            // non-public constructors, and takes the parameterless one, or else the one with the
            // most parameters.
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.GetParameters().Length == 0) ??
                       ctors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null)
            {
                if (type.IsValueType) return Activator.CreateInstance(type);
                throw new InjectionException("Type " + type.FullName + " has no constructor the injector can call.");
            }
            var parameters = ctor.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                try
                {
                    args[i] = binder.GetInstance(parameters[i].ParameterType, null);
                }
                catch (InjectionException e)
                {
                    throw new InjectionException(e.Message + " Needed by the constructor of " + type.FullName +
                                                 " (parameter '" + parameters[i].Name + "').", e);
                }
            }
            try
            {
                return ctor.Invoke(args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }

        public object Inject(object target)
        {
            return Inject(target, true);
        }

        /// <summary>
        /// The target already exists, so attemptConstructorInjection changes nothing here: its
        /// [Inject] members are set and its [PostConstruct] methods run.
        /// </summary>
        public object Inject(object target, bool attemptConstructorInjection)
        {
            if (target == null) throw new InjectionException("Cannot inject into a null target.");
            var info = GetInfo(target.GetType());
            foreach (var point in info.points)
            {
                object value;
                try
                {
                    var lazy = LazyInjectFactory.IsLazy(point.type) && (!(binder is InjectionBinder ib) || ib.GetBinding(point.type, point.name) == null);
                    value = lazy ? LazyInjectFactory.Create(point.type, binder, point.name) : binder.GetInstance(point.type, point.name);
                }
                catch (InjectionException e)
                {
                    throw new InjectionException(e.Message + " Needed by " + target.GetType().FullName + "." + point.member.Name + ".", e);
                }
                var prop = point.member as PropertyInfo;
                try
                {
                    if (prop != null) prop.GetSetMethod(true).Invoke(target, new[] { value });
                    else ((FieldInfo)point.member).SetValue(target, value);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                }
            }
            injected.AddOrUpdate(target, null);
            foreach (var method in info.postConstructs)
            {
                try
                {
                    method.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                }
            }
            return target;
        }

        private static TypeInfoCache GetInfo(Type type)
        {
            lock (cache)
            {
                TypeInfoCache info;
                if (cache.TryGetValue(type, out info)) return info;

                var points = new List<InjectionPoint>();
                var seenAccessors = new HashSet<MethodInfo>();
                var posts = new List<MethodInfo>();
                var seenMethods = new HashSet<MethodInfo>();
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Add(t);

                // Most derived first, so an overriding property or method is taken once.
                var perLevel = new List<List<MethodInfo>>();
                foreach (var t in chain)
                {
                    foreach (var prop in t.GetProperties(Members))
                    {
                        if (prop.GetIndexParameters().Length > 0) continue;
                        var attr = (InjectAttribute)Attribute.GetCustomAttribute(prop, typeof(InjectAttribute), true);
                        // An override is taken once (at its most derived level); a property hidden with
                        // `new` is a separate member and is filled as well.
                        if (attr == null) continue;
                        // StrangeIoC throws a ReflectionException for an [Inject] property whose
                        // setter is not public. This stub asks for non-public setters too and
                        // fills them.
                        var setter = prop.GetSetMethod(true);
                        if (setter == null)
                        {
                            var getter = prop.GetGetMethod(true);
                            if (getter != null && getter.GetBaseDefinition() != getter) continue; // overrides only the getter
                            throw new InjectionException("[Inject] property " + t.FullName + "." + prop.Name + " has no setter.");
                        }
                        if (!seenAccessors.Add(setter.GetBaseDefinition())) continue;
                        points.Add(new InjectionPoint { member = prop, type = prop.PropertyType, name = attr.name });
                    }
                    foreach (var field in t.GetFields(Members))
                    {
                        var attr = (InjectAttribute)Attribute.GetCustomAttribute(field, typeof(InjectAttribute), true);
                        if (attr == null) continue;
                        points.Add(new InjectionPoint { member = field, type = field.FieldType, name = attr.name });
                    }
                    var level = new List<MethodInfo>();
                    foreach (var method in t.GetMethods(Members))
                    {
                        if (method.GetParameters().Length != 0 || method.IsGenericMethodDefinition) continue;
                        // StrangeIoC runs only methods marked with its own PostConstruct
                        // attribute. This stub matches any attribute whose type is named
                        // PostConstruct.
                        if (!method.GetCustomAttributes(true).Any(a => a.GetType().Name == "PostConstruct")) continue;
                        if (!seenMethods.Add(method.GetBaseDefinition())) continue;
                        level.Add(method);
                    }
                    perLevel.Add(level);
                }
                perLevel.Reverse();
                posts.AddRange(perLevel.SelectMany(l => l));
                // Stable sort: lower priority first, base class before derived class among equals.
                var ordered = posts.Select((m, i) => new { m, i, p = Priority(m) })
                                   .OrderBy(x => x.p).ThenBy(x => x.i).Select(x => x.m).ToArray();

                info = new TypeInfoCache { points = points.ToArray(), postConstructs = ordered };
                cache[type] = info;
                return info;
            }
        }

        private static int Priority(MethodInfo method)
        {
            var attr = method.GetCustomAttributes(true).First(a => a.GetType().Name == "PostConstruct");
            var prop = attr.GetType().GetProperty("priority");
            return prop != null && prop.PropertyType == typeof(int) ? (int)prop.GetValue(attr) : 0;
        }
    }
}
