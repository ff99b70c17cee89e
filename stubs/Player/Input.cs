// Stand-in for the Unity player (with Player.cs, which builds the scenes and runs the frames): a
// player's typed lines, as a phone and Unity's event system give them to the game. A signal is
// dispatched as the UI dispatches it; a control bound to a view's method (or to a method of an
// item below the view) is tapped; a finger taps, holds or drags an object on screen: the touch is
// Input's (and the mouse's, as Unity simulates the mouse with touches), the event system sends the
// pointer events to the object's handlers as its input module does (a Button clicks, a Toggle
// flips), and the gestures go to EasyTouch's subscribers; text is typed into an input field; the
// app goes to the background for a while; and a look tells what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI;
using HedgehogTeam.EasyTouch;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace HeadlessPlayer
{
    public static partial class Program
    {
        /// <summary>The finger's moves in a drag onto its target, a frame apart.</summary>
        private const int DragSteps = 4;

        /// <summary>How far a drag first moves sideways, out of a list (values chosen for this build).</summary>
        private const float SidewaysPixels = 100f;

        /// <summary>A typed line (but frames and quit, which Run takes), split into its words.</summary>
        public static void Do(List<string> words)
        {
            var args = words.Skip(1).ToList();
            switch (words[0])
            {
                case "tap":
                    TapOn(Target(args, "tap NAME, or tap CLASS ID"), 0);
                    return;
                case "hold":
                    int frames;
                    if (args.Count < 2 || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out frames) || frames < 1)
                        throw new ArgumentException("hold FRAMES NAME, or hold FRAMES CLASS ID");
                    TapOn(Target(args.Skip(1).ToList(), "hold FRAMES NAME, or hold FRAMES CLASS ID"), frames);
                    return;
                case "drag":
                    const string drag = "drag SOURCE onto TARGET (each NAME or CLASS ID)";
                    int onto = args.IndexOf("onto");
                    if (onto < 1) throw new ArgumentException(drag);
                    DragOnto(Target(args.Take(onto).ToList(), drag), Target(args.Skip(onto + 1).ToList(), drag));
                    return;
                case "type":
                    if (args.Count < 2) throw new ArgumentException("type NAME TEXT");
                    TypeInto(Find(args[0], g => g.GetComponent<InputField>() != null), string.Join(" ", args.Skip(1)));
                    return;
                case "pause":
                    float seconds;
                    if (args.Count != 1 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                        throw new ArgumentException("pause SECONDS");
                    Pause(seconds);
                    return;
                case "look":
                    if (args.Count != 0) throw new ArgumentException("look takes no value");
                    Look();
                    return;
            }
            Dispatch(words[0], args);
        }

        // ------------------------------------------------------------------ signals and views

        private static Type[] gameTypes;

        /// <summary>The classes of the game (and of the stand-ins it is built on).</summary>
        private static Type[] GameTypes()
        {
            return gameTypes = gameTypes ?? typeof(GlobalRoot).Assembly.GetTypes()
                .Concat(typeof(Component).Assembly.GetTypes()).Concat(typeof(Button).Assembly.GetTypes()).Distinct().ToArray();
        }

        /// <summary>The injection binders of the running contexts, the game scene's first.</summary>
        private static IEnumerable<IInjectionBinder> Binders()
        {
            var game = Object.FindObjectOfType<GameModeRoot>();
            if (game != null && game.context is CrossContext g) yield return g.injectionBinder;
            var global = Object.FindObjectOfType<GlobalRoot>();
            if (global != null && global.context is CrossContext a) yield return a.injectionBinder;
        }

        public static object Resolve(Type type)
        {
            foreach (var binder in Binders())
            {
                try
                {
                    return binder.GetInstance(type);
                }
                catch (InjectionException)
                {
                }
            }
            return null;
        }

        public static void Dispatch(string name, List<string> args)
        {
            if (name.Contains('.'))
            {
                Call(name, args);
                return;
            }
            var types = typeof(GlobalRoot).Assembly.GetTypes()
                .Where(t => t.Name == name && typeof(IBaseSignal).IsAssignableFrom(t) && !t.IsAbstract)
                .ToArray();
            if (types.Length == 0) throw new ArgumentException("the game declares no signal " + name);

            var signal = types.Select(Resolve).FirstOrDefault(s => s != null) as IBaseSignal;
            if (signal == null) throw new InvalidOperationException("no running context binds " + name);

            var parameters = signal.GetTypes();
            if (parameters.Count != args.Count)
            {
                throw new ArgumentException(name + " takes " + parameters.Count + " value(s): " +
                                            string.Join(" ", parameters.Select(p => p.Name)));
            }

            var values = parameters.Select((type, i) => FromText(args[i], type)).ToArray();
            var dispatch = signal.GetType().GetMethods()
                .First(m => m.Name == "Dispatch" && m.GetParameters().Length == values.Length &&
                            !(values.Length == 1 && m.GetParameters()[0].ParameterType == typeof(object[])));
            dispatch.Invoke(signal, values);
        }

        /// <summary>
        /// A tap on a control that the scene binds to a method of a view (as a button is bound to
        /// its view model's method): "ViewClass.Method", on the active object of that class; or to
        /// a method of an item below it, through its public members and list indexes:
        /// "ViewClass.Member[i].Method" (a list's row view model, e.g.
        /// SettingsWindowViewModel.Languages[0].OnPress).
        /// </summary>
        private static void Call(string name, List<string> args)
        {
            var path = name.Split('.');
            string viewName = path[0], methodName = path[path.Length - 1];
            var types = typeof(GlobalRoot).Assembly.GetTypes().Where(t => t.Name == viewName && typeof(Component).IsAssignableFrom(t)).ToArray();
            if (types.Length == 0) throw new ArgumentException("the game declares no view " + viewName);
            var find = typeof(Object).GetMethod(nameof(Object.FindObjectOfType), Type.EmptyTypes);
            object target = types.Select(t => find.MakeGenericMethod(t).Invoke(null, null)).FirstOrDefault(v => v != null);
            if (target == null) throw new InvalidOperationException("no " + viewName + " is on screen");
            var reached = viewName;
            foreach (var step in path.Skip(1).Take(path.Length - 2))
            {
                target = Member(target, reached, step);
                reached += "." + step;
            }
            var method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Count);
            if (method == null) throw new ArgumentException(reached + " (" + target.GetType().Name + ") has no method " + methodName + " of " + args.Count + " value(s)");
            method.Invoke(target, method.GetParameters().Select((p, i) => FromText(args[i], p.ParameterType)).ToArray());
        }

        /// <summary>The value of a public member of the object ("Member"), or an item of it ("Member[i]").</summary>
        private static object Member(object owner, string reached, string step)
        {
            var bracket = step.IndexOf('[');
            var memberName = bracket < 0 ? step : step.Substring(0, bracket);
            var type = owner.GetType();
            var property = type.GetProperty(memberName, BindingFlags.Instance | BindingFlags.Public);
            var field = property == null ? type.GetField(memberName, BindingFlags.Instance | BindingFlags.Public) : null;
            if (property == null && field == null) throw new ArgumentException(reached + " (" + type.Name + ") has no public member " + memberName);
            var value = property != null ? property.GetValue(owner) : field.GetValue(owner);
            if (value == null) throw new InvalidOperationException(reached + "." + memberName + " is empty");
            if (bracket < 0) return value;

            int index;
            if (!step.EndsWith("]", StringComparison.Ordinal) || !int.TryParse(step.Substring(bracket + 1, step.Length - bracket - 2), NumberStyles.None, CultureInfo.InvariantCulture, out index))
                throw new ArgumentException(step + ": an item is Member[i], i a number from 0");
            if (!(value is IEnumerable items) || value is string) throw new ArgumentException(reached + "." + memberName + " is no list");
            var list = items.Cast<object>().ToList();
            if (index >= list.Count) throw new InvalidOperationException(reached + "." + memberName + " has " + list.Count + " item(s), no [" + index + "]");
            if (list[index] == null) throw new InvalidOperationException(reached + "." + step + " is empty");
            return list[index];
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                var parameters = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
                return Expression.Lambda(type, Expression.Empty(), parameters).Compile();
            }
            return OfClass(type, text) ?? Lookup(type, text);
        }

        /// <summary>
        /// A value named by the text: a new object of the class of that name that is of the type
        /// (a kind with no data, such as a window type: Settings, or Shop for ShopWindowType), or
        /// the type's static member of that name (e.g. SupportRequest.SaveLoadingFailed); null when
        /// nothing is so named.
        /// </summary>
        private static object OfClass(Type type, string text)
        {
            var classes = GameTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                                                 && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            var named = classes.Where(t => t.Name == text).ToList();
            if (named.Count == 0) named = classes.Where(t => t.Name == text + type.Name).ToList();
            if (named.Count > 1) throw new ArgumentException(text + " names " + named.Count + " classes of " + type.Name + ": " + string.Join(", ", named.Select(t => t.FullName)));
            if (named.Count == 1) return Activator.CreateInstance(named[0]);

            var member = (MemberInfo)type.GetProperty(text, BindingFlags.Static | BindingFlags.Public) ?? type.GetField(text, BindingFlags.Static | BindingFlags.Public);
            var value = member is PropertyInfo p ? p.GetValue(null) : (member as FieldInfo)?.GetValue(null);
            return type.IsInstanceOfType(value) ? value : null;
        }

        /// <summary>
        /// A game object by its id: through a running service's lookup (a Get or Find method) that
        /// returns that type, or a base type of it (the result then checked to be of the type),
        /// from an id or a name (e.g. GetPerson(int id), GetRoom(string roomName)), or from a
        /// value looked up by the id in its turn (FindShopItemForEstateType(EstateType estateType)
        /// by the estate type's id); else through the type's constructor from an id.
        /// </summary>
        private static object Lookup(Type type, string id, bool nested = false)
        {
            var game = typeof(GlobalRoot).Assembly;
            var lookups = game.GetTypes()
                .Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                .Where(m => !m.IsGenericMethodDefinition && !m.ReturnType.IsGenericParameter && m.GetParameters().Length == 1)
                .Where(m => m.Name.StartsWith("Get", StringComparison.Ordinal) || m.Name.StartsWith("Find", StringComparison.Ordinal))
                .Where(m => type.IsAssignableFrom(m.ReturnType) || m.ReturnType.Assembly == game && m.ReturnType.IsAssignableFrom(type))
                .Where(m => IsId(m.GetParameters()[0].ParameterType) ? IsIdName(m.GetParameters()[0].Name)
                    : !nested && m.GetParameters()[0].ParameterType.Assembly == game && !m.GetParameters()[0].ParameterType.IsEnum)
                // The lookup named for what it returns (GetEstateType) first.
                .OrderBy(m => m.Name.EndsWith(m.ReturnType.Name, StringComparison.Ordinal) ? 0 : 1)
                .ThenBy(m => IsId(m.GetParameters()[0].ParameterType) ? 0 : 1);
            foreach (var method in lookups)
            {
                var service = Resolve(method.DeclaringType);
                if (service == null) continue;
                var parameter = method.GetParameters()[0].ParameterType;
                object key;
                try
                {
                    key = IsId(parameter) ? FromText(id, parameter) : OfClass(parameter, id) ?? Lookup(parameter, id, true);
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
                {
                    continue;
                }
                object found;
                try
                {
                    found = method.Invoke(service, new[] { key });
                }
                catch (TargetInvocationException e) when (e.InnerException is KeyNotFoundException || e.InnerException is ArgumentOutOfRangeException || e.InnerException is IndexOutOfRangeException)
                {
                    // The lookup knows no such id.
                    continue;
                }
                if (type.IsInstanceOfType(found)) return found;
            }

            var constructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && IsId(c.GetParameters()[0].ParameterType));
            if (constructor != null) return constructor.Invoke(new[] { FromText(id, constructor.GetParameters()[0].ParameterType) });
            throw new ArgumentException("no " + type.Name + " named " + id + " (a class of it) or with id " + id + " (the game's lookups find none)");
        }

        private static bool IsId(Type type)
        {
            return type == typeof(string) || type == typeof(int) || type == typeof(long);
        }

        /// <summary>A lookup's parameter: an id (id, personId, equipmentID) or a name (name, roomName).</summary>
        private static bool IsIdName(string name)
        {
            return name == "id" || name == "name" || name.EndsWith("Id", StringComparison.Ordinal) || name.EndsWith("ID", StringComparison.Ordinal) || name.EndsWith("Name", StringComparison.Ordinal);
        }

        /// <summary>Words separated by spaces; double quotes keep spaces in a word.</summary>
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in line.Trim())
            {
                if (!quoted && c == '#') break;
                if (c == '"') { quoted = !quoted; any = true; continue; }
                if (!quoted && char.IsWhiteSpace(c))
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                    continue;
                }
                word.Append(c);
                any = true;
            }
            if (any) words.Add(word.ToString());
            return words;
        }

        // ------------------------------------------------------------------ objects on screen

        /// <summary>The object a finger goes to: NAME, or CLASS ID.</summary>
        private static GameObject Target(List<string> words, string usage)
        {
            if (words.Count == 1) return Find(words[0]);
            if (words.Count == 2) return Actor(words[0], words[1]);
            if (words.Count == 3) return Actor(words[0], words[2], words[1]);
            throw new ArgumentException(usage);
        }

        /// <summary>
        /// The active object of that name, or whose path ends so (HUD/ShopHudButton; a copy of a
        /// prefab goes by the prefab's name), else the one with that generic view item alias
        /// (BtnMoarMoney), else the first one holding a component of that class (or of a class
        /// derived from it). Of several, the first that takes what is done to it (takes a tap, or
        /// holds the input field typed into).
        /// </summary>
        private static GameObject Find(string name, Func<GameObject, bool> takes = null)
        {
            var all = Object.FindObjectsOfType<Transform>().Select(t => t.root).Distinct()
                .SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).ToList();
            bool Named(GameObject g) => name.Contains('/') ? ("/" + PathOf(g, true)).EndsWith("/" + name, StringComparison.Ordinal) : NameOf(g) == name;
            bool Alias(GameObject g) => g.GetComponent<UIGenericViewItem>()?.alias == name || g.GetComponent<UIGenericView>()?.alias == name;
            bool OfClassNamed(GameObject g) => g.GetComponents<Component>().Any(c => c != null && ClassNames(c.GetType()).Contains(name));
            takes = takes ?? Tappable;
            foreach (var match in new Func<GameObject, bool>[] { Named, Alias, OfClassNamed })
            {
                var found = all.Where(match).ToList();
                var active = found.Where(g => g.activeInHierarchy).ToList();
                if (active.Count > 0) return active.FirstOrDefault(takes) ?? active[0];
                if (found.Count > 0) throw new InvalidOperationException(name + " is not on screen (" + PathOf(found[0]) + " is inactive)");
            }
            throw new ArgumentException("no object on screen is named " + name + ", has that alias or holds a " + name);
        }

        /// <summary>An object that takes a finger: it has a pointer, drag or drop handler.</summary>
        private static bool Tappable(GameObject go)
        {
            return ExecuteEvents.CanHandleEvent<IPointerClickHandler>(go) || ExecuteEvents.CanHandleEvent<IPointerDownHandler>(go)
                   || ExecuteEvents.CanHandleEvent<IDragHandler>(go) || ExecuteEvents.CanHandleEvent<IDropHandler>(go);
        }

        /// <summary>An object's name, a prefab's copy's without its "(Clone)".</summary>
        private static string NameOf(GameObject go)
        {
            return go.name.EndsWith("(Clone)", StringComparison.Ordinal) ? go.name.Substring(0, go.name.Length - "(Clone)".Length) : go.name;
        }

        private static IEnumerable<string> ClassNames(Type type)
        {
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType) yield return t.IsGenericType ? t.Name.Substring(0, t.Name.IndexOf('`')) : t.Name;
        }

        private static string PathOf(GameObject go, bool prefabNames = false)
        {
            var path = prefabNames ? NameOf(go) : go.name;
            for (var t = go.transform.parent; t != null; t = t.parent) path = (prefabNames ? NameOf(t.gameObject) : t.name) + "/" + path;
            return path;
        }

        /// <summary>
        /// The active actor of that class (or of a class derived from it) whose id is ID; for an
        /// overhead icon's class, the icon over the actor whose id is ID (with OWNERCLASS, over the
        /// actor of that class only: a visitor and a machine may share an id).
        /// </summary>
        private static GameObject Actor(string className, string id, string ownerClass = null)
        {
            foreach (var name in new[] { className, ownerClass }.Where(n => n != null))
                if (!GameTypes().Any(t => t.Name == name && typeof(Component).IsAssignableFrom(t)))
                    throw new ArgumentException("the game declares no component class " + name);
            var found = Object.FindObjectsOfType<Component>().Where(c => c.gameObject.activeInHierarchy && ClassNames(c.GetType()).Contains(className) && Joined(c)
                && (ownerClass == null || c.GetComponent<OverheadUIIcon>()?.Owner is Component owner && ClassNames(owner.GetType()).Contains(ownerClass))).ToList();
            if (ownerClass != null) className += " over a " + ownerClass;
            if (found.Count == 0) throw new InvalidOperationException("no " + className + " is on screen");
            var match = found.FirstOrDefault(c => Convert.ToString(IdOf(c), CultureInfo.InvariantCulture) == id);
            if (match != null) return match.gameObject;
            var ids = found.Select(c => Convert.ToString(IdOf(c), CultureInfo.InvariantCulture)).Where(i => !string.IsNullOrEmpty(i)).Distinct().ToList();
            throw new InvalidOperationException("no " + className + " with id " + id + " is on screen" + (ids.Count > 0 ? " (ids: " + string.Join(", ", ids) + ")" : " (none has an id)"));
        }

        /// <summary>
        /// An actor's id; an overhead icon's, the id of the actor it stands over; else null. With
        /// others, a UI item's: the id of the shop item it shows (its view model's Data.Id, e.g.
        /// an InteriorDraggable's).
        /// </summary>
        private static object IdOf(Component component, bool others = true)
        {
            var actor = component.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IActor<>));
            if (actor != null) return actor.GetProperty("id").GetValue(component);
            if (!others) return null;
            var icon = component.GetComponent<OverheadUIIcon>();
            if (icon != null && icon.Owner != null) return IdOf(icon.Owner, false);
            var model = component.GetType().GetProperty("ItemViewModel")?.GetValue(component);
            var data = model?.GetType().GetProperty("Data")?.GetValue(model);
            return data?.GetType().GetProperty("Id")?.GetValue(data);
        }

        /// <summary>False for a machine's or a person's actor that the game has not (yet) given its machine or person.</summary>
        private static bool Joined(Component component)
        {
            if (component is IEquipmentActor equipment) return equipment.equipmentInfo != null;
            if (component is ICharacterActor character) return character.personInfo != null;
            return true;
        }

        /// <summary>A UI object (on a canvas) or one of the 3D scene.</summary>
        private static bool IsUi(GameObject go)
        {
            return go.GetComponent<RectTransform>() != null || go.GetComponentInParent<Canvas>() != null;
        }

        /// <summary>
        /// Where the object is on the screen: a UI object's world point (the UI camera sees the UI's
        /// world points as screen points), a scene object's through the main camera.
        /// </summary>
        private static Vector2 ScreenPoint(GameObject go)
        {
            var camera = Camera.main;
            return IsUi(go) || camera == null ? go.transform.position : camera.WorldToScreenPoint(go.transform.position);
        }

        // ------------------------------------------------------------------ the finger

        /// <summary>
        /// A finger's tap on the object (holdFrames 0), or its press held for that many frames: it
        /// goes down on the object and comes up there a frame (or the held frames) later.
        /// </summary>
        private static void TapOn(GameObject target, int holdFrames)
        {
            var pointer = Press(target);
            RunFrames(Math.Max(1, holdFrames));
            // read as the finger lifts, before the click: a handler may turn its own button off
            var refused = Refused(pointer, target);
            Release(pointer, target, holdFrames == 0);
            if (refused != null) Console.Error.WriteLine(refused);
        }

        /// <summary>
        /// A finger's drag: down on the source, moved a little sideways towards the target (as a
        /// finger pulls an item out of a list), then onto the target a frame at a time, and lifted
        /// there.
        /// </summary>
        private static void DragOnto(GameObject source, GameObject target)
        {
            var pointer = Press(source);
            RunFrames(1);
            Vector2 to = ScreenPoint(target);
            Vector2 from = pointer.position + new Vector2(to.x < pointer.position.x ? -SidewaysPixels : SidewaysPixels, 0f);
            Move(pointer, source, from, source.transform.position);
            RunFrames(1);
            for (int i = 1; i <= DragSteps; i++)
            {
                float t = i / (float)DragSteps;
                // The dragged object stays under the finger until it is over the target.
                Move(pointer, i == DragSteps ? target : source, Vector3.Lerp(from, to, t), Vector3.Lerp(source.transform.position, target.transform.position, t));
                RunFrames(1);
            }
            Release(pointer, target, false);
        }

        /// <summary>
        /// The finger down on the object: the touch begins, the object (or the first of its parents
        /// that handles it) gets the pointer down, the one that handles drags is made ready for
        /// one, and EasyTouch's subscribers get the touch's start.
        /// </summary>
        private static PointerEventData Press(GameObject target)
        {
            var at = ScreenPoint(target);
            UnityEngine.Input.SetTouch(at);
            var pointer = new PointerEventData(EventSystem.current)
            {
                position = at,
                pressPosition = at,
                clickCount = 1,
                eligibleForClick = true,
                useDragThreshold = true,
            };
            Over(pointer, target, target.transform.position);
            pointer.pointerPressRaycast = pointer.pointerCurrentRaycast;
            pointer.pointerPress = ExecuteEvents.ExecuteHierarchy(target, pointer, ExecuteEvents.pointerDownHandler)
                                   ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (pointer.pointerDrag != null) ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.initializePotentialDrag);
            Raise(EasyTouch.EvtType.On_TouchStart, target, pointer);
            return pointer;
        }

        /// <summary>
        /// The finger moved to a point over an object: the drag begins on its first move, the
        /// press then ends for an object that takes no drag, and the drag handler follows.
        /// </summary>
        private static void Move(PointerEventData pointer, GameObject over, Vector2 at, Vector3 world)
        {
            pointer.delta = at - pointer.position;
            pointer.position = at;
            UnityEngine.Input.SetTouch(at);
            Over(pointer, over, world);
            bool start = !pointer.dragging;
            if (pointer.pointerDrag != null && !pointer.dragging)
            {
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.beginDragHandler);
                pointer.dragging = true;
            }
            if (pointer.dragging)
            {
                if (pointer.pointerPress != pointer.pointerDrag)
                {
                    ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
                    pointer.eligibleForClick = false;
                    pointer.pointerPress = null;
                }
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.dragHandler);
            }
            if (start) Raise(EasyTouch.EvtType.On_DragStart, over, pointer);
            Raise(EasyTouch.EvtType.On_Drag, over, pointer);
        }

        /// <summary>
        /// The finger lifted over the object: the pointer up goes to the object that took the
        /// press, which is clicked when the finger is still over it; a drag drops on the object
        /// (or the first of its parents with a drop handler) and ends; then the touch ends for
        /// EasyTouch's subscribers (a drag's end, and a simple tap off the UI).
        /// </summary>
        private static void Release(PointerEventData pointer, GameObject over, bool tap)
        {
            ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (pointer.pointerPress != null && pointer.pointerPress == click && pointer.eligibleForClick)
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerClickHandler);
            else if (pointer.pointerDrag != null && pointer.dragging)
                ExecuteEvents.ExecuteHierarchy(over, pointer, ExecuteEvents.dropHandler);
            if (pointer.pointerDrag != null && pointer.dragging) ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.endDragHandler);
            UnityEngine.Input.SetTouch(null);
            if (pointer.delta != Vector2.zero) Raise(EasyTouch.EvtType.On_DragEnd, over, pointer);
            Raise(EasyTouch.EvtType.On_TouchUp, over, pointer);
            if (tap && !IsUi(over)) Raise(EasyTouch.EvtType.On_SimpleTap, over, pointer);
        }

        /// <summary>What the event system's raycast gives under the finger: the object, at a world point.</summary>
        private static void Over(PointerEventData pointer, GameObject over, Vector3 world)
        {
            pointer.pointerCurrentRaycast = new RaycastResult
            {
                gameObject = over,
                // The raycaster that finds it: the scene's (none hits anything here).
                module = Object.FindObjectOfType<BaseRaycaster>(),
                worldPosition = world,
                screenPosition = pointer.position,
            };
            pointer.pointerEnter = over;
            pointer.hovered.Clear();
            for (var t = over.transform; t != null; t = t.parent) pointer.hovered.Add(t.gameObject);
        }

        /// <summary>The finger's gesture, as EasyTouch gives it to its subscribers.</summary>
        private static void Raise(EasyTouch.EvtType type, GameObject over, PointerEventData pointer)
        {
            bool ui = IsUi(over);
            EasyTouch.Raise(type, new Gesture
            {
                fingerIndex = 0,
                touchCount = 1,
                startPosition = pointer.pressPosition,
                position = pointer.position,
                deltaPosition = pointer.delta,
                pickedObject = ui ? null : over,
                pickedUIElement = ui ? over : null,
                isOverGui = ui,
            });
        }

        /// <summary>Why a tap will do nothing, when the object refuses it or nothing on it takes one; else null.</summary>
        private static string Refused(PointerEventData pointer, GameObject target)
        {
            var selectable = pointer.pointerPress != null ? pointer.pointerPress.GetComponent<Selectable>() : null;
            if (selectable != null && (selectable is Button || selectable is Toggle) && !selectable.IsInteractable())
                return "Player: " + PathOf(pointer.pointerPress) + ": its " + selectable.GetType().Name.ToLowerInvariant() + " is not interactable";
            if (pointer.pointerPress == null && pointer.pointerDrag == null)
                return "Player: nothing on " + PathOf(target) + " takes a tap (no button, toggle or pointer handler); the touch went to the screen there";
            return null;
        }

        // ------------------------------------------------------------------ fields, pause, look

        /// <summary>
        /// The text typed into the object's input field, a letter at a time (its change event for
        /// each; the first replaces what it held), then its edit ended (its end-edit event).
        /// </summary>
        private static void TypeInto(GameObject go, string text)
        {
            var field = go.GetComponent<InputField>() ?? go.GetComponentInChildren<InputField>();
            if (field == null) throw new InvalidOperationException(PathOf(go) + " holds no input field");
            if (!field.IsActive() || !field.IsInteractable()) throw new InvalidOperationException(PathOf(field.gameObject) + ": its input field is not interactable");
            for (int i = 1; i <= text.Length; i++) field.text = text.Substring(0, i);
            field.onEndEdit.Invoke(field.text);
        }

        /// <summary>
        /// The app sent to the background for that long: paused, the engine's real-time clock
        /// passing the seconds with no frame run, and resumed.
        /// </summary>
        private static void Pause(float seconds)
        {
            Engine.Pause(true);
            Engine.PassTime(seconds);
            Engine.Pause(false);
        }

        /// <summary>
        /// What the screen shows: the windows open (with their buttons), the HUD's values and
        /// buttons, the city's openers and the add-ons' objects (with the icons over them), and
        /// each active actor with its class, id and state (and the icon over it).
        /// </summary>
        private static void Look()
        {
            var views = Object.FindObjectsOfType<UIBaseView>()
                .Where(v => v.isVisible && v.gameObject.activeInHierarchy
                            && (v.transform.parent == null || v.transform.parent.GetComponentInParent<UIBaseView>() == null))
                .ToList();
            var windows = views.Select(v => TypeName(v) + " (" + v.GetType().Name + ")" + Buttons(v.gameObject) + Lists(v.gameObject) + Items(v.gameObject))
                // The dialogs shown over everything (the modal confirm, the save conflict).
                .Concat(Object.FindObjectsOfType<GalraLio.MyGym.View.UI.OverlayUi>().SelectMany(o => o.GetComponentsInChildren<UIGenericMonoBehaviour>())
                    .Where(d => d.transform.parent != null && d.transform.parent.GetComponent<GalraLio.MyGym.View.UI.OverlayUi>() != null)
                    .Select(d => d.GetType().Name + Buttons(d.gameObject)))
                .ToList();
            Console.WriteLine("look: windows: " + (windows.Count == 0 ? "none" : string.Join("; ", windows)));

            var hud = Object.FindObjectOfType<GalraLio.MyGym.View.UI.HUD.HUD>();
            var profile = Resolve(typeof(GalraLio.MyGym.Logic.PlayerProfile.Facade.ILogicPlayerProfile)) as GalraLio.MyGym.Logic.PlayerProfile.Facade.ILogicPlayerProfile;
            var wallet = Resolve(typeof(GalraLio.MyGym.Logic.Player.Wallet.IWallet)) as GalraLio.MyGym.Logic.Player.Wallet.IWallet;
            var values = new List<string>();
            if (profile != null)
            {
                values.Add("level " + profile.level);
                values.Add("experience " + profile.experience + "/" + profile.expLevels.GetCurrentExpThreshold(profile.experience));
            }
            if (wallet != null)
            {
                foreach (GalraLio.MyGym.Logic.Currencies.CurrencyType currency in Enum.GetValues(typeof(GalraLio.MyGym.Logic.Currencies.CurrencyType)))
                    if (currency != GalraLio.MyGym.Logic.Currencies.CurrencyType.None) values.Add(currency + " " + wallet.GetAmountOf(currency));
            }
            if (hud != null && hud.gameObject.activeInHierarchy)
            {
                values.Add("mode " + hud.Mode);
                values.AddRange(hud.GetComponentsInChildren<Text>().Where(t => t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text)).Select(t => t.name + " \"" + t.text + "\""));
            }
            Console.WriteLine("look: HUD: " + (values.Count == 0 ? "not shown" : string.Join(", ", values)) + (hud != null && hud.gameObject.activeInHierarchy ? Buttons(hud.gameObject) : ""));

            // The city's buildings that open a feature (or a window, by their click trigger) and the add-ons' objects, with the icons over them.
            var city = Object.FindObjectsOfType<MonoBehaviour>()
                .Where(c => c.gameObject.activeInHierarchy && (c is GalraLio.MyGym.Presentation.Openers.FeatureOpener || c is EventTrigger || c.name.EndsWith("[Module-installed]", StringComparison.Ordinal)))
                .Select(c => c.gameObject).Distinct()
                .Select(g => g.name + " (" + string.Join(", ", g.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == typeof(GlobalRoot).Assembly || c.GetType() == typeof(EventTrigger) && g.GetComponent<GalraLio.MyGym.Presentation.Openers.FeatureOpener>() == null).Select(c => c.GetType().Name))
                             + string.Concat(IconsOver(g).Select(i => "; icon " + NameOf(i.gameObject))) + ")")
                .ToList();
            Console.WriteLine("look: city: " + (city.Count == 0 ? "none" : string.Join(", ", city)));

            // The rooms: the active one, each room's expand level, the icons over it and what is
            // painted on its walls and floor tiles (a shop item's sprite, Content/Walls/ID or
            // Content/Floors/ID, not the blank one).
            var roomManager = Resolve(typeof(GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager)) as GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager;
            var rooms = Object.FindObjectsOfType<GalraLio.MyGym.View.Rooms.RoomView>().Where(r => r.RoomConductor != null && roomManager != null)
                .Select(r => r.name + " (" + (r.IsActivated ? "active, " : "") + "expand level " + roomManager.Get(r.RoomConductor.RoomSetupDataInfo.roomType).ExpandLevel
                             + string.Concat(IconsOver(r.gameObject).Select(i => "; icon " + NameOf(i.gameObject)))
                             + string.Concat(r.GetComponentsInChildren<GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls.WallSector>().Where(w => Painted(w.Sprite)).Select(w => "; wall " + w.transform.parent.name + " paint " + w.Sprite.name))
                             + string.Concat(r.GetComponentsInChildren<Image>().Where(t => t.name.StartsWith("#", StringComparison.Ordinal) && Painted(t.sprite)).GroupBy(t => t.sprite.name)
                                 .Select(g => "; floor " + string.Join(" ", g.Select(t => t.name)) + " paint " + g.Key)) + ")")
                .ToList();
            Console.WriteLine("look: rooms: " + (rooms.Count == 0 ? "none" : string.Join(", ", rooms)));

            var actors = Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.gameObject.activeInHierarchy && IdOf(c, false) != null && Joined(c)).ToList();
            Console.WriteLine("look: actors: " + (actors.Count == 0 ? "none" : actors.Count.ToString(CultureInfo.InvariantCulture)));
            foreach (var actor in actors) Console.WriteLine("look:   " + actor.GetType().Name + " " + IdOf(actor, false) + ": " + StateOf(actor));
        }

        private static bool Painted(Sprite sprite) => sprite != null && int.TryParse(sprite.name, out _);

        /// <summary>The active overhead icons an object's components hold (in their icon holders).</summary>
        private static IEnumerable<OverheadUIIcon> IconsOver(GameObject go)
        {
            return go.GetComponents<MonoBehaviour>()
                .SelectMany(c => c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(f => f.GetValue(c))
                    .Concat(c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(p => p.GetIndexParameters().Length == 0 && typeof(OverheadIconInstanceHolder).IsAssignableFrom(p.PropertyType)).Select(p => p.GetValue(c))))
                .OfType<OverheadIconInstanceHolder>()
                .Select(h => h.icon)
                .Where(i => i != null && i.gameObject.activeInHierarchy)
                .Distinct();
        }

        private static string TypeName(UIBaseView view)
        {
            try
            {
                return view.Type?.GetType().Name ?? "-";
            }
            catch (Exception)
            {
                return "-";
            }
        }

        /// <summary>The names of the active buttons and toggles below an object, to tap.</summary>
        private static string Buttons(GameObject go)
        {
            var names = go.GetComponentsInChildren<Selectable>().Where(s => (s is Button || s is Toggle) && s.isActiveAndEnabled)
                .Select(s => s.name + (s.IsInteractable() ? "" : " (not interactable)")).Distinct().ToList();
            return names.Count == 0 ? "" : "; buttons: " + string.Join(", ", names);
        }

        /// <summary>The active items with an id below an object (CLASS ID), e.g. a list's interiors.</summary>
        private static string Items(GameObject go)
        {
            var items = go.GetComponentsInChildren<MonoBehaviour>().Select(c => (c, id: IdOf(c))).Where(i => i.id != null)
                .GroupBy(i => i.c.GetType().Name).Select(g => g.Key + " " + string.Join(", ", g.Select(i => i.id))).ToList();
            return items.Count == 0 ? "" : "; items: " + string.Join("; ", items);
        }

        /// <summary>The lists of an object's view models, to reach their items (ViewClass.Member[i]).</summary>
        private static string Lists(GameObject go)
        {
            var lists = go.GetComponents<MonoBehaviour>()
                .SelectMany(c => c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(p => p.GetIndexParameters().Length == 0 && typeof(IList).IsAssignableFrom(p.PropertyType) && p.PropertyType.IsGenericType && p.PropertyType.Assembly != typeof(string).Assembly)
                    .Select(p => (c, p)))
                .Select(m => m.c.GetType().Name + "." + m.p.Name + "[" + ((m.p.GetValue(m.c) as IList)?.Count ?? 0) + "]").ToList();
            return lists.Count == 0 ? "" : "; lists: " + string.Join(", ", lists);
        }

        /// <summary>An actor's state: a machine's, a person's or a tree's, and the icon over it.</summary>
        private static string StateOf(MonoBehaviour actor)
        {
            var parts = new List<string>();
            if (actor is IEquipmentActor equipment && equipment.equipmentInfo != null)
            {
                var info = equipment.equipmentInfo;
                parts.Add("estate type " + info.estateType?.id + " (" + info.estateType?.itemType + ") in " + info.roomName);
                parts.Add(info.state.ToString());
                if (info.isLocked) parts.Add("locked");
                if (info.isOccupied) parts.Add("occupied by " + info.occupantCharacterId);
                if (info.upgradeLevel > 0) parts.Add("upgrade " + info.upgradeLevel);
            }
            else if (actor is ICharacterActor character && character.personInfo != null)
            {
                var info = character.personInfo;
                parts.Add(info.GetType().Name + " \"" + info.name + "\" in " + info.roomType);
                parts.Add(info.state.ToString());
                if (info.isTraining) parts.Add("training on " + info.workoutEquipmentId);
            }
            else if (actor is IFruitTreeActor tree)
            {
                parts.Add(tree.unlocked ? "unlocked" : tree.canUnlock ? "can be unlocked" : "locked until level " + tree.unlockLevel);
                parts.Add(tree.numFruits + "/" + tree.maxFruits + " fruits");
            }
            var actorType = actor.GetType().GetInterfaces().First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IActor<>));
            var icon = actorType.GetProperty("overheadUIIcon").GetValue(actor) as OverheadUIIcon;
            if (icon != null && icon.gameObject.activeInHierarchy)
                parts.Add("icon " + (icon.GetComponents<MonoBehaviour>().FirstOrDefault(c => !(c is OverheadUIIcon) && c.GetType().Assembly == typeof(GlobalRoot).Assembly)?.GetType().Name ?? nameof(OverheadUIIcon)));
            return string.Join(", ", parts);
        }
    }
}
