// Stand-in for the Unity player: builds the scenes (the root objects the game's code expects to
// find), runs frames with advancing time, and turns typed lines into the taps of a player.
//
// Input, one line at a time (from the keyboard, a file or a pipe; '#' starts a comment):
//   frames N                 runs N frames of 1/30 s each, paced in real time
//   SignalName arg ...       dispatches that signal (the instance of the running context) with
//                            its values as text: numbers, true/false, enum names, text (in double
//                            quotes when it has spaces), and for a game object the id that the
//                            game's own lookup takes (e.g. a person's id); a callback is a no-op
//   quit                     leaves the app as Unity does (pause, then quit)
// At the end of the input the app quits the same way.
//
// The game's server is the stand-in in stubs/Server, at the first host of
// Resources/Settings/NetworkCoreSettings.json. When nothing answers there, the Player starts it
// (its Server.dll beside the Player's own build, or the one named by env MYGYM_SERVER_DLL) and
// stops it when the app quits; without it the game runs offline.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using BridgeBinder;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.View.UI;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.api;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace HeadlessPlayer
{
    public static class Program
    {
        private const string LoaderScene = "Loader";
        /// <summary>The board's name, which is also the tag the game finds it by.</summary>
        private const string SportLaneQuestBoard = "SportLaneQuestBoard";
        private const float FrameTime = 1f / 30f;

        /// <summary>
        /// The scenes of the build: each one's root objects, with the component of each object and
        /// the objects below it. The classes are those the game's code finds in its scenes.
        /// </summary>
        private static readonly Dictionary<string, Node[]> Scenes = new Dictionary<string, Node[]>
        {
            [LoaderScene] = new[]
            {
                new Node("GlobalRoot", typeof(GlobalRoot),
                    new Node("UnityEventsListener", typeof(UnityEventsListener)),
                    new Node("Advertisements", typeof(GalraLio.MyGym.Core.Advertisements.Advertisements)),
                    new Node("InitialLocalization", typeof(InitialLocalizationDataProvider)),
                    new Node("Splash", typeof(SplashScreenView)),
                    new Node("Overlay", typeof(OverlayUi),
                        new Node("ModalConfirmWindow", typeof(ModalConfirmWindow)),
                        new Node("SaveConflict", typeof(SaveConflictView)))),
            },
            ["City1"] = new[]
            {
                new Node("City1", typeof(GameModeRoot),
                    new Node("_GUIRoot", typeof(GUIRoot), ViewsNamedBy(typeof(GUIRoot))),
                    new Node("OverheadUI", new[] { typeof(Canvas), typeof(GalraLio.MyGym.View.UI.OverheadUI.OverheadUIManager) }),
                    new Node("CameraSetup", typeof(Transform),
                        new Node("Main Camera", new[] { typeof(Camera), typeof(GalraLio.MyGym.View.CameraHelpers.CameraController) })),
                    new Node("BridgeBinder", typeof(BridgeBinder.BridgeBinder)),
                    new Node("PresenterSpawner", typeof(PresenterSpawner)),
                    // The rooms (under the game's context, which injects their views), listed in
                    // its GameObjectsArray, the gym's own first: one for each kind the room
                    // manager makes (RoomFactory), each named for its RoomType.
                    new Node(GalraLio.MyGym.Presentation.Facades.RoomsPresenterBase.roomsRootObjectName, typeof(GalraLio.MyGym.View.PrefabResources.GameObjectsArray),
                        Room(GalraLio.MyGym.Data.Room.RoomType.Club),
                        Room(GalraLio.MyGym.Data.Room.RoomType.City),
                        Room(GalraLio.MyGym.Data.Room.RoomType.SportClub),
                        Room(GalraLio.MyGym.Data.Room.RoomType.JuiceBar))),
                new Node("Active Scenarios", typeof(Transform)),
                // The sport lane quest board, found by its tag, with its planks in a GameObjectsArray.
                new Node(SportLaneQuestBoard, typeof(GalraLio.MyGym.View.PrefabResources.GameObjectsArray),
                    new Node("Plank1", typeof(GalraLio.MyGym.View.Actions.LeanTweenTransform)),
                    new Node("Plank2", typeof(GalraLio.MyGym.View.Actions.LeanTweenTransform)),
                    new Node("Plank3", typeof(GalraLio.MyGym.View.Actions.LeanTweenTransform))),
            },
        };

        /// <summary>
        /// A room object: its view and its conductor, whose setup data (set in BuildScene) is
        /// of the RoomType the object is named for, with the other values as RoomSetupData gives.
        /// </summary>
        private static Node Room(GalraLio.MyGym.Data.Room.RoomType type)
        {
            return new Node(type.ToString(), new[] { typeof(GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView), typeof(GalraLio.MyGym.View.Rooms.RoomConductor) });
        }

        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static double nextFrameAt;

        public static int Main()
        {
            var server = StartServer();
            try
            {
                return Run();
            }
            finally
            {
                if (server != null && !server.HasExited) server.Kill();
            }
        }

        /// <summary>Opens the loader scene, as Unity does when the app starts.</summary>
        public static void Load()
        {
            Engine.SceneBuilder = BuildScene;
            SceneManager.LoadScene(LoaderScene);
        }

        private static int Run()
        {
            Load();

            string line;
            while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
            {
                var words = Split(line);
                if (words.Count == 0) continue;
                if (words[0] == "quit") break;
                try
                {
                    if (words[0] == "frames") RunFrames(words.Count == 2 ? int.Parse(words[1], CultureInfo.InvariantCulture) : throw new ArgumentException("frames N"));
                    else Dispatch(words[0], words.Skip(1).ToList());
                }
                catch (Exception e)
                {
                    // A mistyped line gets its reason; what the game throws gets its trace.
                    var error = e is TargetInvocationException t ? t.InnerException : e;
                    bool input = error is ArgumentException || error is FormatException || error is InvalidOperationException || error is OverflowException;
                    Console.Error.WriteLine("Player: '" + line.Trim() + "': " + (input && error == e ? error.Message : error.ToString()));
                }
            }

            if (!Engine.QuitRequested) Engine.Pause(true);
            Engine.Quit();
            return 0;
        }

        // ------------------------------------------------------------------ server

        /// <summary>
        /// The server stand-in, started when nothing answers at the game's server address; null
        /// when one is already running or none could be started.
        /// </summary>
        public static Process StartServer()
        {
            var address = ServerAddress();
            if (address == null || !address.IsLoopback || Answers(address)) return null;

            var dll = Environment.GetEnvironmentVariable("MYGYM_SERVER_DLL");
            if (string.IsNullOrEmpty(dll))
            {
                var player = Path.Combine("Player", "bin") + Path.DirectorySeparatorChar;
                dll = Path.Combine(AppContext.BaseDirectory.Replace(player, Path.Combine("Server", "bin") + Path.DirectorySeparatorChar), "Server.dll");
            }
            if (!File.Exists(dll))
            {
                Console.Error.WriteLine("Player: no server at " + address + " and no " + dll + " to start; the game runs offline");
                return null;
            }

            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(dll);
            start.ArgumentList.Add("--port");
            start.ArgumentList.Add(address.Port.ToString(CultureInfo.InvariantCulture));
            var server = Process.Start(start);
            // Its first line is the address it listens on, once it does.
            var listening = server.StandardOutput.ReadLine();
            if (listening == null)
            {
                Console.Error.WriteLine("Player: the server at " + dll + " did not start; the game runs offline");
                return null;
            }
            Console.WriteLine("Player: server started at " + listening);
            return server;
        }

        /// <summary>The first host of the network settings, or null when they name none.</summary>
        private static Uri ServerAddress()
        {
            var path = Path.Combine(Resources.Root, "Settings", "NetworkCoreSettings.json");
            if (!File.Exists(path)) return null;
            using (var json = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement hosts;
                if (!json.RootElement.TryGetProperty("hosts", out hosts) || hosts.ValueKind != JsonValueKind.Array || hosts.GetArrayLength() == 0) return null;
                Uri uri;
                return Uri.TryCreate(hosts[0].GetString(), UriKind.Absolute, out uri) ? uri : null;
            }
        }

        private static bool Answers(Uri address)
        {
            using (var client = new TcpClient())
            {
                try
                {
                    return client.ConnectAsync(address.Host, address.Port).Wait(TimeSpan.FromSeconds(1)) && client.Connected;
                }
                catch (AggregateException)
                {
                    return false;
                }
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !Engine.QuitRequested; i++)
            {
                // Real time passes with game time, so the game's timed awaits run out as on a device.
                nextFrameAt = Math.Max(nextFrameAt, Clock.Elapsed.TotalSeconds) + FrameTime;
                var wait = nextFrameAt - Clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                Engine.Frame(FrameTime);
            }
        }

        // ------------------------------------------------------------------ scenes

        private sealed class Node
        {
            public readonly string Name;
            public readonly Type[] Components;
            public readonly Node[] Children;

            public Node(string name, Type component, params Node[] children) : this(name, new[] { component }, children)
            {
            }

            public Node(string name, Type[] components, params Node[] children)
            {
                Name = name;
                Components = components;
                Children = children;
            }
        }

        /// <summary>
        /// The views a scene object holds below it and takes by the types of its public view
        /// properties (as GUIRoot does with its windows): one object for each.
        /// </summary>
        private static Node[] ViewsNamedBy(Type owner)
        {
            return owner.GetProperties()
                .Select(p => p.PropertyType)
                .Where(t => !t.IsAbstract && typeof(Component).IsAssignableFrom(t) && ViewItems.IsGenericView(t))
                .Distinct()
                // On a canvas, as UI objects are: a RectTransform.
                .Select(t => new Node(t.Name, new[] { typeof(RectTransform), t }))
                .ToArray();
        }

        private static GameObject[] BuildScene(string name)
        {
            Node[] roots;
            if (!Scenes.TryGetValue(name, out roots))
            {
                UnityEngine.Debug.LogError("Player: no scene named '" + name + "' in the build");
                return new GameObject[0];
            }

            var made = roots.Select(node => Make(node, null)).ToArray();
            foreach (var room in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView>(true)))
                typeof(GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView).GetField("UnblockableCellPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(room, UnblockableCell());
            Link(made);
            foreach (var spawner in made.SelectMany(r => r.GetComponentsInChildren<PresenterSpawner>(true)))
            {
                typeof(PresenterSpawner).GetField("mainGamePrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(spawner, Presenters("Game", "Demo"));
                typeof(PresenterSpawner).GetField("demoLevelPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(spawner, Presenters("Demo", "Game"));
            }
            // A scene's object lists hold the objects below them.
            foreach (var array in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.PrefabResources.GameObjectsArray>(true)))
                array.array = Enumerable.Range(0, array.transform.childCount).Select(i => array.transform.GetChild(i).gameObject).ToArray();
            foreach (var list in made.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).Where(g => g.name == GalraLio.MyGym.Presentation.Facades.RoomsPresenterBase.roomsRootObjectName))
            {
                foreach (var conductor in list.GetComponentsInChildren<GalraLio.MyGym.View.Rooms.RoomConductor>(true))
                {
                    var setup = new GalraLio.MyGym.Data.Room.RoomSetupData();
                    typeof(GalraLio.MyGym.Data.Room.RoomSetupData).GetField("type", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(setup, Enum.Parse(typeof(GalraLio.MyGym.Data.Room.RoomType), conductor.name));
                    typeof(GalraLio.MyGym.View.Rooms.RoomConductor).GetField("roomSetupData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(conductor, setup);
                }
            }
            return made;
        }

        /// <summary>
        /// The presenters' prefab of a game mode, which PresenterSpawner puts into the scene: one
        /// object holding all the game's presenters, save those named for the other mode (they
        /// find each other on their own object, as BasePresenter's providers do). A prefab is an
        /// asset (a blank one from Resources, whose components do not run).
        /// </summary>
        private static GameObject Presenters(string mode, string otherMode)
        {
            var prefab = Resources.Load<GameObject>("Player/" + mode + "Presenters");
            if (prefab.transform.childCount > 0) return prefab;
            var presenters = typeof(GalraLio.MyGym.Presentation.Base.BasePresenter).Assembly.GetTypes()
                .Where(t => typeof(GalraLio.MyGym.Presentation.Base.BasePresenter).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !t.Name.EndsWith(otherMode, StringComparison.Ordinal));
            var child = new GameObject("Presenters");
            child.transform.SetParent(prefab.transform, false);
            foreach (var presenter in presenters) child.AddComponent(presenter);
            return prefab;
        }

        /// <summary>
        /// The sign on a room's locked block, a prefab (an asset, blank from Resources): its cell,
        /// with the collider that takes its taps and its own blank parts.
        /// </summary>
        private static GalraLio.MyGym.View.Rooms.BlockGridRoom.UnblockableCell UnblockableCell()
        {
            var prefab = Resources.Load<GameObject>("Player/UnblockableCell");
            var cell = prefab.GetComponent<GalraLio.MyGym.View.Rooms.BlockGridRoom.UnblockableCell>();
            if (cell != null) return cell;
            prefab.AddComponent<Collider>();
            cell = prefab.AddComponent<GalraLio.MyGym.View.Rooms.BlockGridRoom.UnblockableCell>();
            Link(new[] { prefab });
            return cell;
        }

        private static GameObject Make(Node node, Transform parent)
        {
            var go = new GameObject(node.Name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var component in node.Components)
            {
                if (component == typeof(Transform)) continue;
                // The game's generic UI views find their named items through the UIGenericView
                // that the scene puts beside them, before they wake.
                if (ViewItems.IsGenericView(component)) ViewItems.Make(go, component);
                go.AddComponent(component);
                // A scene's one camera is its main camera.
                if (component == typeof(Camera)) go.tag = "MainCamera";
                if (node.Name == SportLaneQuestBoard) go.tag = SportLaneQuestBoard;
            }
            foreach (var child in node.Children) Make(child, go.transform);
            return go;
        }

        /// <summary>
        /// The references a scene file keeps between its objects: a serialized field of a
        /// component type that is empty gets the scene's object of that type, else (as the
        /// scene's own child objects, whose art is not here) a blank child object holding a new
        /// component of that type; an empty game-object field gets a blank child object; an empty
        /// text, array or list gets an empty one, as Unity's loading gives.
        /// </summary>
        private static void Link(GameObject[] roots)
        {
            var components = roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToList();
            var pending = new Queue<KeyValuePair<Component, int>>(components.Select(c => new KeyValuePair<Component, int>(c, 0)));
            while (pending.Count > 0)
            {
                var component = pending.Peek().Key;
                var depth = pending.Dequeue().Value;
                for (var type = component.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                        if (field.GetCustomAttribute<InjectAttribute>() != null || field.IsInitOnly) continue;
                        var empty = EmptyValue(field.FieldType);
                        if (empty != null && field.GetValue(component) == null) field.SetValue(component, empty);
                        if (field.FieldType == typeof(GameObject))
                        {
                            if (field.GetValue(component) as GameObject == null && depth < MaxPlaceholderDepth)
                                field.SetValue(component, Child(component, field.Name));
                            continue;
                        }
                        if (!typeof(Component).IsAssignableFrom(field.FieldType)) continue;
                        if (field.GetValue(component) as Component != null) continue;
                        var match = components.FirstOrDefault(c => c != component && field.FieldType.IsInstanceOfType(c));
                        if (match == null && depth < MaxPlaceholderDepth && !field.FieldType.IsAbstract)
                        {
                            var child = Child(component, field.Name);
                            match = typeof(Transform).IsAssignableFrom(field.FieldType) && field.FieldType.IsInstanceOfType(child.transform)
                                ? child.transform
                                : child.AddComponent(field.FieldType);
                            components.Add(match);
                            pending.Enqueue(new KeyValuePair<Component, int>(match, depth + 1));
                        }
                        if (match != null) field.SetValue(component, match);
                    }
                }
            }
        }

        /// <summary>What a scene file gives a serialized text, array or list that it leaves empty.</summary>
        private static object EmptyValue(Type type)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type) : null;
        }

        /// <summary>How deep blank child objects are made below the scene's own objects.</summary>
        private const int MaxPlaceholderDepth = 3;

        private static GameObject Child(Component parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // ------------------------------------------------------------------ taps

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
            return Lookup(type, text);
        }

        /// <summary>
        /// A game object by its id: through a running service's method that returns that type
        /// from an id (e.g. GetPerson(int id)), else through the type's constructor from an id.
        /// </summary>
        private static object Lookup(Type type, string id)
        {
            var lookups = typeof(GlobalRoot).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                .Where(m => type.IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == 1 && IsId(m.GetParameters()[0].ParameterType))
                .OrderBy(m => m.Name.StartsWith("Get", StringComparison.Ordinal) || m.Name.StartsWith("Find", StringComparison.Ordinal) ? 0 : 1);
            foreach (var method in lookups)
            {
                var service = Resolve(method.DeclaringType);
                if (service == null) continue;
                var found = method.Invoke(service, new[] { FromText(id, method.GetParameters()[0].ParameterType) });
                if (found != null) return found;
            }

            var constructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && IsId(c.GetParameters()[0].ParameterType));
            if (constructor != null) return constructor.Invoke(new[] { FromText(id, constructor.GetParameters()[0].ParameterType) });
            throw new ArgumentException("no " + type.Name + " with id " + id);
        }

        private static bool IsId(Type type)
        {
            return type == typeof(string) || type == typeof(int) || type == typeof(long);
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
    }
}
