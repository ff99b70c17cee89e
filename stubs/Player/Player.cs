// Stand-in for the Unity player: builds the scenes (the root objects the game's code expects to
// find), runs frames with advancing time, and turns typed lines into the taps of a player (Input.cs).
//
// Input, one line at a time (from the keyboard, a file or a pipe; '#' starts a comment):
//   frames N                 runs N frames of 1/30 s each, paced in real time
//   SignalName arg ...       dispatches that signal (the instance of the running context) with
//                            its values as text: numbers, true/false, enum names, text (in double
//                            quotes when it has spaces), for an abstract or base type the name of
//                            a class of it (e.g. Settings for a WindowType), and for a game object
//                            the id that the game's own lookup takes (e.g. a person's id); a
//                            callback is a no-op
//   ViewClass.Method arg ... a tap on a control bound to that method of the view on screen (e.g.
//                            TermsOfUseWindowViewModel.OnAccepted); ViewClass.Member[i].Method
//                            calls it on an item below the view (e.g. a list's row view model)
//   tap NAME | tap CLASS ID  a finger's tap on the active object of that name, path end
//                            (HUD/ShopHudButton), view item alias or component class, or on the
//                            active actor of that class with that id (EquipmentWorkstationActor 3)
//   hold FRAMES NAME|CLASS ID  the same, held down for FRAMES frames (a long press)
//   drag SOURCE onto TARGET  a finger's drag from one object (NAME or CLASS ID) onto another
//   type NAME TEXT           the text typed into that input field, then its edit ended
//   pause SECONDS            the app in the background for that long (no frame runs)
//   look                     what the screen shows: windows, the HUD's values, the city's
//                            openers and the add-ons' objects, the actors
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
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using BridgeBinder;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace HeadlessPlayer
{
    public static partial class Program
    {
        private const string LoaderScene = "Loader";
        /// <summary>The board's name, which is also the tag the game finds it by.</summary>
        private const string SportLaneQuestBoard = "SportLaneQuestBoard";
        private const float FrameTime = 1f / 30f;
        private const string SportEquipmentSlot = "SportEquipmentSlot";
        /// <summary>The child of a building that its overhead icon stands on (the storage's, the sport agency's).</summary>
        private const string IconAttachment = "icon_attachment";

        /// <summary>
        /// The scenes of the build: each one's root objects, with the component of each object and
        /// the objects below it. The classes are those the game's code finds in its scenes.
        /// </summary>
        private static readonly Dictionary<string, Node[]> Scenes = new Dictionary<string, Node[]>
        {
            [LoaderScene] = new[]
            {
                // The holder of the application services, kept across scene loads (its views are
                // the loader scene's).
                new Node("PersistentCore", typeof(GalraLio.MyGym.Core.PersistentCore)),
                new Node("GlobalRoot", typeof(GlobalRoot),
                    new Node("UnityEventsListener", typeof(UnityEventsListener)),
                    new Node("InitialLocalization", typeof(InitialLocalizationDataProvider)),
                    new Node("Splash", typeof(SplashScreenView)),
                    // The dialogs shown over everything (a canvas), hidden until shown (their Show activates them).
                    new Node("Overlay", new[] { typeof(Canvas), typeof(OverlayUi) },
                        new Node("ModalConfirmWindow", typeof(ModalConfirmWindow)) { Active = false },
                        new Node("SaveConflict", typeof(SaveConflictView)) { Active = false })),
                // The ad manager, kept across scene loads; the profile saves its state.
                new Node("Advertisements", typeof(GalraLio.MyGym.Core.Advertisements.Advertisements)),
            },
            ["City1"] = new[]
            {
                new Node("City1", typeof(GameModeRoot),
                    new Node("_GUIRoot", typeof(GUIRoot), ViewsNamedBy(typeof(GUIRoot))),
                    new Node("OverheadUI", new[] { typeof(Canvas), typeof(GalraLio.MyGym.View.UI.OverheadUI.OverheadUIManager) }),
                    // The camera's pivot, the point it looks at, which comes into the rooms' trigger
                    // volumes as the camera moves (a point collider on a kinematic body, set in
                    // CameraParts); it starts in front of the gym, outside them (the game activates
                    // the gym itself once the rooms are built).
                    new Node("CameraSetup", new[] { typeof(BoxCollider), typeof(Rigidbody) },
                        // Its raycaster finds the scene's objects under a finger (a machine moved in edit mode).
                        new Node("Main Camera", new[] { typeof(Camera), typeof(GalraLio.MyGym.View.CameraHelpers.CameraController), typeof(UnityEngine.EventSystems.PhysicsRaycaster) })) { Position = new Vector3(0f, 0f, -12f) },
                    // The UI's event system and the drags and taps on the scene (EasyTouch's
                    // gestures to the camera's and the interior's drag modes).
                    new Node("EventSystem", typeof(UnityEngine.EventSystems.EventSystem)),
                    new Node("DragController", typeof(GalraLio.MyGym.View.Inputs.DragController)),
                    new Node("BridgeBinder", typeof(BridgeBinder.BridgeBinder)),
                    new Node("PresenterSpawner", typeof(PresenterSpawner)),
                    // The city's mailbox, which the news are shown at, with the point its overhead
                    // icon stands on (its icon's prefab is set in BuildScene).
                    new Node("Mailbox", new[] { typeof(Animator), typeof(GalraLio.MyGym.View.News.MailboxCityObject), typeof(GalraLio.MyGym.Presentation.Openers.NewsOpener) },
                        new Node("OverheadPos", typeof(Transform))),
                    // The city's buildings that open a feature when tapped (their overhead icons'
                    // prefabs and the coming-soon windows are set in CityParts): the HQ, with the
                    // point its icon stands on; the storage, with its icon's point; the sport
                    // agency (found by its tag), with its icon's point; the wheel of fortune (its
                    // 3D view with its animator, found by its name), with its icons' point; the
                    // beach and the stadium, coming soon.
                    new Node("HQ", typeof(GalraLio.MyGym.Presentation.Openers.HqOpener),
                        new Node("OverheadPos", typeof(Transform))),
                    new Node("Storage", new[] { typeof(GalraLio.MyGym.View.StorageCityObject), typeof(GalraLio.MyGym.Logic.Storables.Views.StorageOpener) },
                        new Node(IconAttachment, typeof(Transform))),
                    new Node(GalraLio.MyGym.Presentation.Openers.SportAgencyOpener.sportAgencyTag, typeof(GalraLio.MyGym.Presentation.Openers.SportAgencyOpener),
                        new Node(IconAttachment, typeof(Transform))),
                    new Node("WheelOfFortuneBase", new[] { typeof(Animator), typeof(GalraLio.MyGym.View.WheelOfFortune.WheelOfFortuneView3d), typeof(GalraLio.MyGym.View.WheelOfFortune.WheelOfFortuneOpener) },
                        new Node("OverheadPos", typeof(Transform))),
                    new Node("Beach", typeof(GalraLio.MyGym.Presentation.Openers.ComingSoonOpener)),
                    new Node("Stadium", typeof(GalraLio.MyGym.Presentation.Openers.ComingSoonOpener)),
                    // The running scenarios (tutorials), whose views the game's context injects.
                    new Node("Active Scenarios", typeof(Transform)),
                    // The UI that the windows shown over the whole screen go in (WindowManager
                    // finds "Global UI/Windows").
                    new Node("Global UI", typeof(Canvas),
                        new Node("Windows", typeof(Transform))),
                    // The rewards' flight to the counters: the view, its camera (the scene's) and
                    // its prefabs: the explosion's particles and the pop-up with a reward's icon
                    // and amount.
                    new Node("VisualRewarder", new[] { typeof(RectTransform), typeof(GalraLio.MyGym.View.Rewards.VisualRewarderView) },
                        new Node("Explosion", typeof(ParticleSystem)),
                        new Node("PopUp", new[] { typeof(RectTransform), typeof(CanvasGroup), typeof(GalraLio.MyGym.View.Rewards.RewardsPopUp) },
                            new Node("element", typeof(RectTransform),
                                new Node("Icon", new[] { typeof(RectTransform), typeof(UnityEngine.UI.Image) }),
                                new Node("Amount", new[] { typeof(RectTransform), typeof(UnityEngine.UI.Text) })))),
                    // The game's sounds, played through its three sources, and their mixer (set in BuildScene).
                    new Node("Sound", new[] { typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(GalraLio.MyGym.View.Sound) }),
                    // The rooms (under the game's context, which injects their views), listed in
                    // its GameObjectsArray, the gym's own first: one for each kind the room
                    // manager makes (RoomFactory), each named for its RoomType, the gym and the
                    // city at the scene's centre, the sport club and the juice bar on either side,
                    // the juice bar add-on's cafe (whose floor its shop paints) behind the juice bar.
                    new Node(GalraLio.MyGym.Presentation.Facades.RoomsPresenterBase.roomsRootObjectName, typeof(GalraLio.MyGym.View.PrefabResources.GameObjectsArray),
                        Room(GalraLio.MyGym.Data.Room.RoomType.Club,
                            // The sport equipment's slot (static, locked until bought; set in BuildScene).
                            new Node(SportEquipmentSlot, new[] { typeof(GalraLio.MyGym.View.Actors.EquipmentWorkstationActor), typeof(MeshRenderer), typeof(GalraLio.MyGym.View.Actors.OverheadUI.EquipmentOverheadWorldPositionProvider) })),
                        Room(GalraLio.MyGym.Data.Room.RoomType.City),
                        Room(GalraLio.MyGym.Data.Room.RoomType.SportClub),
                        Room(GalraLio.MyGym.Data.Room.RoomType.JuiceBar),
                        Room(GalraLio.MyGym.Data.Room.RoomType.JuiceCafe))),
                // The sport lane quest board, found by its tag, with its planks in a GameObjectsArray.
                new Node(SportLaneQuestBoard, typeof(GalraLio.MyGym.View.PrefabResources.GameObjectsArray),
                    new Node("Plank1", typeof(GalraLio.MyGym.View.Actions.LeanTweenTransform)),
                    new Node("Plank2", typeof(GalraLio.MyGym.View.Actions.LeanTweenTransform)),
                    new Node("Plank3", typeof(GalraLio.MyGym.View.Actions.LeanTweenTransform))),
            },
        };

        /// <summary>
        /// A room object: its view and its conductor (which the view requires), whose setup data
        /// (set in BuildScene) is of the RoomType the object is named for, with the other values as
        /// RoomSetupData gives; where it stands and, but for the city (which the passers-by walk,
        /// not the camera), its trigger volume, which tells its view when the camera's pivot comes
        /// in and goes out (set in RoomZones). The rooms whose logic lays blocks of floor (the
        /// gym's ClubRoom, the cafe's JuiceCafeRoom) have a block-grid view; the others a
        /// linear-expand view, with the point its icons stand on at expand level 0 and its part
        /// for each further level (set in BuildScene). Places and sizes chosen for this build.
        /// </summary>
        private static Node Room(GalraLio.MyGym.Data.Room.RoomType type, params Node[] children)
        {
            var zone = type == GalraLio.MyGym.Data.Room.RoomType.City ? new Node[0] : new[] { new Node(RoomZone, new[] { typeof(BoxCollider), typeof(GalraLio.MyGym.View.Actions.TriggerHandler) }) };
            bool blocks = type == GalraLio.MyGym.Data.Room.RoomType.Club || type == GalraLio.MyGym.Data.Room.RoomType.JuiceCafe;
            var icons = blocks ? new Node[0] : new[] { new Node(IconAttachment, typeof(Transform)) };
            return new Node(type.ToString(), blocks ? typeof(GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView) : typeof(GalraLio.MyGym.View.Rooms.LinearExpandRoom.LinearExpandRoomView), children.Concat(zone).Concat(icons).ToArray())
            {
                Position = type == GalraLio.MyGym.Data.Room.RoomType.SportClub ? new Vector3(RoomsApart, 0f, 0f)
                    : type == GalraLio.MyGym.Data.Room.RoomType.JuiceBar ? new Vector3(-RoomsApart, 0f, 0f)
                    : type == GalraLio.MyGym.Data.Room.RoomType.JuiceCafe ? new Vector3(-RoomsApart, 0f, RoomsApart) : Vector3.zero,
            };
        }

        private const string RoomZone = "RoomZone";
        private const float RoomsApart = 30f;

        /// <summary>
        /// Each room's trigger volume: a box around the room's floor and the places its persons
        /// stand and queue at (PersonZones), which calls its view's RoomZoneTriggerEnter and
        /// RoomZoneTriggerExit (the scene file's event listeners).
        /// </summary>
        private static void RoomZones(GameObject[] made)
        {
            foreach (var handler in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Actions.TriggerHandler>(true)).Where(h => h.name == RoomZone))
            {
                var box = handler.GetComponent<BoxCollider>();
                box.isTrigger = true;
                box.center = new Vector3(1f, 0f, 1f);
                box.size = new Vector3(20f, 20f, 20f);
                var room = handler.transform.parent.GetComponent<GalraLio.MyGym.View.Rooms.RoomView>();
                handler.onTriggerEnter.AddListener(room.RoomZoneTriggerEnter);
                handler.onTriggerExit.AddListener(room.RoomZoneTriggerExit);
            }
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
            // A phone's: a touch screen, which the typed taps touch (Input.cs).
            UnityEngine.Input.touchSupported = true;
            Engine.SceneBuilder = BuildScene;
            AddWindowPrefabs();
            AddTutorialPrefabs();
            AddCutScenePrefabs();
            AddQuestRowPrefabs();
            AddModuleInstallers();
            WindowParts();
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
                    else Do(words);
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
            /// <summary>False for an object the scene keeps inactive until the game shows it.</summary>
            public bool Active { get; set; } = true;
            /// <summary>Where it stands in its parent.</summary>
            public Vector3 Position { get; set; }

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
        /// properties (as GUIRoot does with its windows): one UI object (with its RectTransform)
        /// for each.
        /// </summary>
        private static Node[] ViewsNamedBy(Type owner)
        {
            return owner.GetProperties()
                .Select(p => p.PropertyType)
                .Where(t => !t.IsAbstract && typeof(Component).IsAssignableFrom(t) && ViewItems.IsGenericView(t) && !ReplacedByWindow(t))
                .Distinct()
                .Select(t => new Node(t.Name, WindowComponents(t), t == typeof(GalraLio.MyGym.View.UI.HUD.HUD) ? HudElements() : new Node[0]))
                .ToArray();
        }

        /// <summary>
        /// True for an older view (not a Window) of a window type that a window class of the game
        /// also shows: the build's scene holds the window (a prefab) instead.
        /// </summary>
        private static bool ReplacedByWindow(Type view)
        {
            var window = typeof(GalraLio.MyGym.View.UI.Windows.General.Window);
            if (window.IsAssignableFrom(view) || !typeof(GalraLio.MyGym.View.UI.Base.IWindowTypeProvider).IsAssignableFrom(view)) return false;
            var type = WindowTypeOf(view);
            return type != null && !(type is GalraLio.MyGym.View.UI.WindowTypes.OtherWindowType) && window.Assembly.GetTypes()
                .Where(t => window.IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                .Any(t => type.Equals(WindowTypeOf(t)));
        }

        /// <summary>The window type a view class declares, read from a blank asset holding it.</summary>
        private static GalraLio.MyGym.View.UI.WindowType WindowTypeOf(Type view)
        {
            var probe = Resources.Load<GameObject>("Player/WindowTypes/" + view.FullName);
            var component = probe.GetComponent(view) ?? probe.AddComponent(view);
            try
            {
                return ((GalraLio.MyGym.View.UI.Base.IWindowTypeProvider)component).Type;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The tutorial prefabs of the Resources "Scenarios/Tutorials" folder (their steps, set up in
        /// the editor, are not here): for each tutorial class of the game, an asset (blank, from
        /// Resources) holding it, named for the class, for the game's own gym (Lina's gym tutorial
        /// for a visited gym; values chosen for this build), with a state machine that completes the
        /// tutorial (CompleteTutorialStep): at once (no steps here), or, for a tutorial with the id of
        /// a legacy sequence that PerformLegacySequenceStep runs, once that sequence has run; those
        /// of levels 1 and 2 start the visitor queues (StartQueuesFillingStep), which the room
        /// manager leaves to the tutorials below level 3, and end when the player leaves their
        /// level, which is played while they run.
        /// </summary>
        private static void AddTutorialPrefabs()
        {
            var sequence = typeof(GalraLio.MyGym.Logic.Scenarios.Tutorial.TutorialSequence);
            var mode = sequence.GetField("Mode", BindingFlags.Instance | BindingFlags.NonPublic);
            var legacy = ((IEnumerable<GalraLio.MyGym.Logic.Tutorial.TutorSequenceBase>)typeof(GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.PerformLegacySequenceStep)
                .GetField("sequences", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(new GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.PerformLegacySequenceStep())).Select(s => s.ID).ToList();
            // The add-ons' tutorials are in their own folders, which their installers register.
            foreach (var tutorial in sequence.Assembly.GetTypes().Where(t => sequence.IsAssignableFrom(t) && !t.IsAbstract && !(t.Namespace ?? "").Contains(".Modules.")))
            {
                var prefab = Resources.Load<GameObject>("Player/Tutorials/" + tutorial.Name);
                if (prefab.GetComponent(tutorial) != null) continue;
                var component = prefab.AddComponent(tutorial);
                var demo = tutorial == typeof(GalraLio.MyGym.Logic.Scenarios.Tutorial.LinaGymTutorialSequence);
                mode.SetValue(component, Enum.Parse(mode.FieldType, demo ? "DemoLevel" : "MainGame"));
                var id = ((GalraLio.MyGym.Logic.Scenarios.Tutorial.TutorialSequence)component).Id;
                var graph = prefab.AddComponent<PlayMakerFSM>().Fsm;
                if (legacy.Contains(id)) graph.AddState("Sequence", new GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.PerformLegacySequenceStep { SequenceId = id }).AddTransition("FINISHED", "Complete");
                if (tutorial == typeof(GalraLio.MyGym.Logic.Scenarios.Tutorial.InitialTutorialSequence) || tutorial == typeof(GalraLio.MyGym.Logic.Scenarios.Tutorial.SecondVisitorTutorialSequence))
                {
                    // Their level is played while they run: the HUD and the saves free, not blocking.
                    foreach (var flag in new[] { "blockHud", "blockSave", "isBlocking" })
                        sequence.GetField(flag, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, false);
                    graph.AddState("Queues", new GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.StartQueuesFillingStep()).AddTransition("FINISHED", "Level");
                    graph.AddState("Level", new WaitForLevelUpStep()).AddTransition("FINISHED", "Complete");
                }
                graph.AddState("Complete", new GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.CompleteTutorialStep());
                Link(new[] { prefab });
                Resources.AddPrefab("Scenarios/Tutorials/" + tutorial.Name, prefab);
            }
        }

        /// <summary>
        /// The step of the level 1 and 2 tutorials' prefabs that waits for the player to leave the
        /// level (the game's LevelUpSignal); their guiding steps are not here.
        /// </summary>
        public class WaitForLevelUpStep : GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.WaitForSignalStep<GalraLio.MyGym.Core.Strange.Signals.LevelUpSignal, int>
        {
            protected override void OnSignal(int level) => Finish();
        }

        /// <summary>
        /// The cut scene prefabs of the Resources "Scenarios/CutScenes" folder (their animation,
        /// whose events end them, and their steps, set up in the editor, are not here): for each
        /// cut scene the game's code runs (CutScenesDirector.Run), an asset (blank, from Resources)
        /// with an Animator and the cut scene of that id, the car's of its own class.
        /// </summary>
        private static void AddCutScenePrefabs()
        {
            var cutScenes = new Dictionary<string, Type>
            {
                [GalraLio.MyGym.Logic.Tutorial.CutScenes.CutScene.NewTrainer] = typeof(GalraLio.MyGym.Logic.Tutorial.CutScenes.CutScene),
                ["Car"] = typeof(GalraLio.MyGym.Logic.Tutorial.CutScenes.CarCutScene),
            };
            foreach (var cutScene in cutScenes)
            {
                var prefab = Resources.Load<GameObject>("Player/CutScenes/" + cutScene.Key);
                if (prefab.GetComponent(cutScene.Value) != null) continue;
                prefab.AddComponent<Animator>();
                ((GalraLio.MyGym.Logic.Tutorial.CutScenes.CutScene)prefab.AddComponent(cutScene.Value)).id = cutScene.Key;
                if (cutScene.Key == GalraLio.MyGym.Logic.Tutorial.CutScenes.CutScene.NewTrainer) NewTrainerGraph(prefab);
                Link(new[] { prefab });
                Resources.AddPrefab("Scenarios/CutScenes/" + cutScene.Key, prefab);
            }
        }

        /// <summary>
        /// The new trainer's cut scene: a state machine that runs the trainer's arrival (the legacy
        /// sequence of that id, whose car scene has the cameras: this scene does not switch them, or
        /// the car's would give back the blank view it saved) and then ends the scene.
        /// </summary>
        private static void NewTrainerGraph(GameObject prefab)
        {
            typeof(GalraLio.MyGym.Logic.Tutorial.CutScenes.CutScene).GetField("SwitchCameraOnStart", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(prefab.GetComponent<GalraLio.MyGym.Logic.Tutorial.CutScenes.CutScene>(), false);
            var graph = prefab.AddComponent<PlayMakerFSM>().Fsm;
            graph.AddState("Arrival", new GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.PerformLegacySequenceStep { SequenceId = "TutorSequenceNewTrainer" }).AddTransition("FINISHED", "End");
            graph.AddState("End", new GalraLio.MyGym.Logic.Scenarios.CutScenes.FinishScenario());
        }

        /// <summary>
        /// What the cut scenes take from the scene: the GUI root's own camera, which draws the UI
        /// (GUIRoot takes it from its children, a cut scene turns it off while it plays; not the
        /// scene's main camera, and made after the scene's references are linked, so they keep
        /// the main camera).
        /// </summary>
        private static void AddCutSceneParts(GameObject[] made)
        {
            foreach (var gui in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.GUIRoot>(true)))
                Child(gui, "UICamera").AddComponent<Camera>();
        }

        /// <summary>
        /// The rows that the sport quest windows' lists (made by UIViewSubListFactory) load from
        /// the Resources "UI/ListViewItems" folder: a quest name's row, an objective's row and a
        /// reward's row.
        /// </summary>
        private static void AddQuestRowPrefabs()
        {
            Resources.AddPrefab("UI/ListViewItems/QuestNameItem", ListItem(typeof(GalraLio.MyGym.View.UI.Quests.LaneQuestNamesList)));
            Resources.AddPrefab("UI/ListViewItems/QuestObjectiveItem", ListItem(typeof(GalraLio.MyGym.View.UI.Base.UIViewSubList<GalraLio.MyGym.View.UI.Quests.LaneQuestObjectiveItem>)));
            Resources.AddPrefab("UI/ListViewItems/QuestRewardItem", ListItem(typeof(GalraLio.MyGym.View.UI.Quests.LaneQuestRewardsList)));
        }

        /// <summary>
        /// The components of a UI view's object: its RectTransform, a window's view model (the one
        /// its class names), which it takes from its own object, then the view.
        /// </summary>
        private static Type[] WindowComponents(Type view)
        {
            for (var t = view; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(GalraLio.MyGym.View.UI.Windows.General.Window<>) && !t.GetGenericArguments()[0].IsAbstract)
                    return new[] { typeof(RectTransform), t.GetGenericArguments()[0], view };
            }
            return new[] { typeof(RectTransform), view };
        }

        /// <summary>
        /// The window prefabs of the Resources "Windows" folder, from which WindowPrefabProvider
        /// opens the windows that the GUI root does not hold: for each window class of the game,
        /// a UI asset (blank, from Resources) with its components, named for the class.
        /// </summary>
        private static void AddWindowPrefabs()
        {
            var windows = typeof(GalraLio.MyGym.View.UI.Windows.General.Window).Assembly.GetTypes()
                .Where(t => typeof(GalraLio.MyGym.View.UI.Windows.General.Window).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters);
            foreach (var window in windows)
            {
                var prefab = Resources.Load<GameObject>("Player/Windows/" + window.Name);
                if (prefab.GetComponent(window) != null) continue;
                foreach (var component in WindowComponents(window))
                {
                    if (ViewItems.IsGenericView(component)) ViewItems.Make(prefab, component);
                    prefab.AddComponent(component);
                }
                Link(new[] { prefab });
                Resources.AddPrefab("Windows/" + window.Name, prefab);
            }
        }

        /// <summary>
        /// The HUD's elements (HUD.Get and the HUD's own showing and hiding reach them): one object
        /// for each button, the two currency buttons (coins, bucks) and the settings button (a
        /// SimpleHudWindowOpener) named for what they open, the daily quests' and daily bonus'
        /// buttons in the grid the daily bonus button lays out again, the visited gym's owner card
        /// (hidden until the HUD shows it in a visited gym) holding its likes panel, the owner's
        /// repair panel with its view model, which shows itself for a broken machine, and the
        /// friend's repair panel. Where each shows is set in HudParts.
        /// </summary>
        private static Node[] HudElements()
        {
            return new[]
            {
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.AchievementsHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.KiipOffersHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.JuiceBarHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.SportClubHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.ShopHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.StorageHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.FriendsHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.VisitorQuestsHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.TrainersHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.JuiceBarShopHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.SpecialOfferHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.SkipAllHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.BackHudButton),
                typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.CheatsHudButton),
            }.Select(t => new Node(t.Name, t)).Concat(new[]
            {
                new Node(CoinsButton, typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.CurrencyHudButton)),
                new Node(FitBucksButton, typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.CurrencyHudButton)),
                new Node(SettingsButton, typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.SimpleHudWindowOpener)),
                new Node("DailyButtons", typeof(UnityEngine.UI.GridLayoutGroup),
                    new Node(nameof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.DailyQuestsHudButton), typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.DailyQuestsHudButton)),
                    new Node(nameof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.DailyBonusHudButton), typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.DailyBonusHudButton))),
                new Node("GymOwner", new[] { typeof(GalraLio.MyGym.View.UI.HUD.Elements.GymOwnerViewModel), typeof(GalraLio.MyGym.View.UI.HUD.Elements.GymOwnerHudElement) },
                    new Node("LikesPanel", typeof(GalraLio.MyGym.View.UI.HUD.Elements.LikesPanelViewModel))) { Active = false },
                new Node("RepairPanel", new[] { typeof(GalraLio.MyGym.View.UI.HUD.Repair.RepairPanelViewModel), typeof(GalraLio.MyGym.View.UI.HUD.Repair.RepairPanel) }),
                new Node("FriendRepairPanel", new[] { typeof(GalraLio.MyGym.View.UI.HUD.Repair.FriendRepairPanelViewModel), typeof(GalraLio.MyGym.View.UI.HUD.Repair.FriendRepairPanel) }),
            }).ToArray();
        }

        private const string CoinsButton = "CoinsHudButton";
        private const string FitBucksButton = "FitBucksHudButton";
        private const string SettingsButton = "SettingsHudButton";

        private static GameObject[] BuildScene(string name)
        {
            Node[] roots;
            if (!Scenes.TryGetValue(name, out roots))
            {
                UnityEngine.Debug.LogError("Player: no scene named '" + name + "' in the build");
                return new GameObject[0];
            }

            var made = roots.Select(node => Make(node, null)).ToArray();
            foreach (var mailbox in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.News.MailboxCityObject>(true)))
            {
                var holder = new GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon.Holder { prefab = OverheadIcon<GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon>("MailboxIcon") };
                typeof(GalraLio.MyGym.View.News.MailboxCityObject).GetField("iconHolder", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mailbox, holder);
            }
            // Each block-grid room's unblockable cell; each linear-expand room's part for each
            // expand level after the first (partRoots[n-1] for level n, as many as the room's rows
            // of the expand table), with the point its icons stand on at that level; each room's
            // expand (unlock) icon and expand timer icon over its icon point.
            foreach (var room in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView>(true)))
                typeof(GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView).GetField("UnblockableCellPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(room, UnblockableCell());
            foreach (var room in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Rooms.LinearExpandRoom.LinearExpandRoomView>(true)))
                typeof(GalraLio.MyGym.View.Rooms.LinearExpandRoom.LinearExpandRoomView).GetField("partRoots", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(room,
                    Enumerable.Range(1, GalraLio.MyGym.Data.DataTables.instance.expand.Keys.Count(k => k.roomName == room.name))
                        .Select(level => Child(Child(room, "Part" + level).transform, IconAttachment).transform.parent).ToArray());
            foreach (var room in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Rooms.RoomView>(true)))
            {
                typeof(GalraLio.MyGym.View.Rooms.RoomView).GetField("expandOverheadIcon", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(room,
                    new GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon.Holder { prefab = Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>(room.name + "ExpandIcon", typeof(UnityEngine.UI.Button)) });
                typeof(GalraLio.MyGym.View.Rooms.RoomView).GetField("expandPendingOverheadIcon", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(room,
                    new GalraLio.MyGym.View.UI.HUD.TimerIcon.Holder { prefab = OverheadIcon<GalraLio.MyGym.View.UI.HUD.TimerIcon>(room.name + "ExpandTimerIcon") });
            }
            foreach (var list in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.Base.UIBaseView>(true)))
            {
                var field = list.GetType().GetField("itemPrefab");
                if (field != null && field.GetValue(list) == null) field.SetValue(list, ListItem(list.GetType()));
            }
            // The HUD's person panel holds the visitor's and the trainer's panels.
            foreach (var panel in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.HUD.PersonPanel.HUDPersonPanel>(true)))
            {
                foreach (var sub in new[] { ("visitor", typeof(GalraLio.MyGym.View.UI.HUD.PersonPanel.HUDVisitorPanel)), ("trainer", typeof(GalraLio.MyGym.View.UI.HUD.PersonPanel.HUDTrainerPanel)) })
                {
                    var holder = panel.transform.Find(sub.Item1)?.gameObject ?? Child(panel, sub.Item1);
                    ViewItems.Make(holder, sub.Item2);
                    holder.AddComponent(sub.Item2);
                }
                // The visitor's panel's three task slots (with their tier stars) and the trainer's panel's four client slots.
                for (int i = 0; i < GalraLio.MyGym.View.UI.HUD.PersonPanel.HUDVisitorPanel.TasksCount; i++)
                {
                    var task = Child(panel.transform.Find("visitor"), "task" + i);
                    ViewItems.Make(task, typeof(GalraLio.MyGym.View.UI.HUD.PersonPanel.HUDGenericCharacterPanelIcon));
                    for (int star = 1; star <= GalraLio.MyGym.View.UI.HUD.PersonPanel.HUDGenericCharacterPanelIcon.MaxTier; star++)
                        Child(task.transform, "tier" + star).AddComponent<GalraLio.MyGym.View.UI.Base.UIGenericViewItem>();
                    task.AddComponent<GalraLio.MyGym.View.UI.HUD.PersonPanel.HUDGenericCharacterPanelIcon>();
                }
                for (int i = 0; i < GalraLio.MyGym.Data.Person.PersonTrainerData.maxClients; i++)
                {
                    ClientSlot(Child(panel.transform.Find("trainer"), "TrainerClientSlot_" + i));
                }
            }
            foreach (var popUp in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Rewards.RewardsPopUp>(true)))
                typeof(GalraLio.MyGym.View.Rewards.RewardsPopUp).GetField("element", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popUp, popUp.transform.Find("element").gameObject);
            // The initial localization's language list and texts, the tables of the Resources
            // "BalanceTables" folder.
            foreach (var localization in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.Data.Localization.InitialLocalizationDataProvider>(true)))
            {
                typeof(GalraLio.MyGym.Data.Localization.InitialLocalizationDataProvider).GetField("languagesData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(localization, Resources.Load<TextAsset>("BalanceTables/LocalizationLanguages"));
                typeof(GalraLio.MyGym.Data.Localization.InitialLocalizationDataProvider).GetField("localizationData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(localization, Resources.Load<TextAsset>("BalanceTables/Localization"));
            }
            ViewParts(made);
            CustomizeParts(made);
            CityParts(made);
            HudParts(made);
            GuiParts(made);
            Link(made);
            AddCutSceneParts(made);
            // A HUD panel's hide (its slide-out, not here) ends with the panel off: SlidingPanel.Hide
            // leaves that to its onHide (the prefab's call).
            foreach (var panel in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.HUD.SlidingPanel>(true)))
                panel.onHide.AddListener(() => panel.gameObject.SetActive(false));
            // The slot holds the first sport equipment of the shop's table, a blank of one cell; it
            // stands in its room's object (the one the scene gives the room's conductor).
            foreach (var slot in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Actors.EquipmentActor>(true)).Where(a => a.name == SportEquipmentSlot))
            {
                slot.estateType = GalraLio.MyGym.Data.DataTables.instance.sportEquipment.First().Id;
                slot.size = new GalraLio.MyGym.Rooms.RoomCoordinates(1, 1);
                slot.initiallyLocked = true;
                slot.editable = false;
                slot.transform.SetParent(slot.transform.parent.GetComponent<GalraLio.MyGym.View.Rooms.RoomConductor>().roomObject.transform, false);
            }
            foreach (var spawner in made.SelectMany(r => r.GetComponentsInChildren<PresenterSpawner>(true)))
            {
                typeof(PresenterSpawner).GetField("mainGamePrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(spawner, Presenters("Game", "Demo"));
                typeof(PresenterSpawner).GetField("demoLevelPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(spawner, Presenters("Demo", "Game"));
            }
            foreach (var sound in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Sound>(true)))
                typeof(GalraLio.MyGym.View.Sound).GetField("audioMixer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sound, Resources.Load<UnityEngine.Audio.AudioMixer>("Player/AudioMixer"));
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
                    // A linear-expand room grows by its levels, not by blocks.
                    if (conductor.GetComponent<GalraLio.MyGym.View.Rooms.LinearExpandRoom.LinearExpandRoomView>() != null)
                        typeof(GalraLio.MyGym.Data.Room.RoomSetupData).GetField("expandMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(setup, GalraLio.MyGym.Data.Room.RoomExpandMode.Linear);
                    typeof(GalraLio.MyGym.View.Rooms.RoomConductor).GetField("roomSetupData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(conductor, setup);
                    PersonZones(conductor, setup);
                }
            }
            FruitTrees(made);
            RoomZones(made);
            // The GUI root's windows and pop-ups go under itself (its own fallback), not under the
            // scene's first Transform that Link gives an empty field: a window is torn down with the GUI.
            foreach (var g in made.SelectMany(r => r.GetComponentsInChildren<GUIRoot>(true)))
                foreach (var parent in new[] { "windowsParent", "popupsParent" })
                    typeof(GUIRoot).GetField(parent, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(g, g.transform);
            return made;
        }

        /// <summary>
        /// The city's openers' parts: the HQ's overhead icon, the storage's and the sport agency's,
        /// the wheel's and its timer's (a prefab each, blank from Resources), the sport agency's
        /// tag, by which it is found, and the windows the beach and the stadium show as coming soon.
        /// </summary>
        private static void CityParts(GameObject[] made)
        {
            foreach (var wheel in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.WheelOfFortune.WheelOfFortuneView3d>(true)))
            {
                var type = typeof(GalraLio.MyGym.View.WheelOfFortune.WheelOfFortuneView3d);
                type.GetField("iconHolder", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wheel,
                    new GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon.Holder { prefab = OverheadIcon<GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon>("WheelIcon") });
                type.GetField("timerOverhead", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wheel,
                    new GalraLio.MyGym.View.UI.HUD.TimerIcon.Holder { prefab = OverheadIcon<GalraLio.MyGym.View.UI.HUD.TimerIcon>("WheelTimerIcon") });
            }
            foreach (var hq in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.Presentation.Openers.HqOpener>(true)))
                typeof(GalraLio.MyGym.Presentation.Openers.HqOpener).GetField("_iconHolder", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(hq, new GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon.Holder { prefab = OverheadIcon<GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon>("HqIcon") });
            foreach (var storage in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.Logic.Storables.Views.StorageOpener>(true)))
                typeof(GalraLio.MyGym.Logic.Storables.Views.StorageOpener).GetField("overheadIcon", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(storage, new GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon.Holder { prefab = Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>("SingleActionIcon", typeof(UnityEngine.UI.Button)) });
            foreach (var agency in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.Presentation.Openers.SportAgencyOpener>(true)))
            {
                agency.tag = GalraLio.MyGym.Presentation.Openers.SportAgencyOpener.sportAgencyTag;
                agency.overheadIcon = new GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon.Holder { prefab = Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>("SingleActionIcon", typeof(UnityEngine.UI.Button)) };
            }
            var comingSoon = new Dictionary<string, Type>
            {
                ["Beach"] = typeof(GalraLio.MyGym.View.UI.WindowTypes.BeachLocked),
                ["Stadium"] = typeof(GalraLio.MyGym.View.UI.WindowTypes.StadiumLocked),
            };
            foreach (var opener in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.Presentation.Openers.ComingSoonOpener>(true)))
                typeof(GalraLio.MyGym.Presentation.Openers.ComingSoonOpener).GetField("windowType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(opener, comingSoon[opener.name].FullName);
        }

        /// <summary>
        /// Where the HUD's elements show (their game modes, HUD modes and level, set in the editor;
        /// values chosen for this build): the own gym's buttons in its club view, the juice bar
        /// shop's in the juice bar's, the currency buttons in every room view, the back button in
        /// every view of both gyms (its own rule shows it in a visited gym and while editing), the
        /// owner card in a visited gym's club view; at any level (the game's own rules gate them).
        /// The parts an element's fields name are its own blank children (the daily quests' count
        /// in a holder of its own, which it hides while there are none); the currency buttons open
        /// the bank on their currency, the settings button the settings window. The HUD's back
        /// button (which the currency buttons press) is in its bottom right corner.
        /// </summary>
        private static void HudParts(GameObject[] made)
        {
            const GalraLio.MyGym.View.UI.HUD.HUDMode rooms = GalraLio.MyGym.View.UI.HUD.HUDMode.Club | GalraLio.MyGym.View.UI.HUD.HUDMode.SportClub
                | GalraLio.MyGym.View.UI.HUD.HUDMode.JuiceBar | GalraLio.MyGym.View.UI.HUD.HUDMode.JuiceCafe;
            foreach (var hud in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.HUD.HUD>(true)))
            {
                hud.transform.Find("BtnBack")?.SetParent(hud.transform.Find("BotRight") ?? Child(hud, "BotRight").transform, false);
                // The points of the screen (anchors, from its bottom left) that the camera brings
                // what it focuses on to, beside a panel: a quarter of its width from the left and
                // from the right.
                foreach (var point in new[] { ("FocusPointLeft025", 0.25f), ("FocusPointRight025", 0.75f) })
                {
                    var rect = Child(hud, point.Item1).AddComponent<RectTransform>();
                    rect.anchorMin = rect.anchorMax = new Vector2(point.Item2, 0.5f);
                }
            }
            var type = typeof(GalraLio.MyGym.View.UI.HUD.Elements.HudElement);
            foreach (var element in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.HUD.Elements.HudElement>(true)))
            {
                var back = element is GalraLio.MyGym.View.UI.HUD.Elements.Buttons.BackHudButton;
                type.GetField("gameModes", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(element,
                    element is GalraLio.MyGym.View.UI.HUD.Elements.GymOwnerHudElement ? GalraLio.MyGym.View.UI.HUD.Elements.GameMode.Visit
                    : back ? GalraLio.MyGym.View.UI.HUD.Elements.GameMode.Main | GalraLio.MyGym.View.UI.HUD.Elements.GameMode.Visit
                    : GalraLio.MyGym.View.UI.HUD.Elements.GameMode.Main);
                type.GetField("hudModes", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(element,
                    element is GalraLio.MyGym.View.UI.HUD.Elements.Buttons.JuiceBarShopHudButton ? GalraLio.MyGym.View.UI.HUD.HUDMode.JuiceBar | GalraLio.MyGym.View.UI.HUD.HUDMode.JuiceCafe
                    : element is GalraLio.MyGym.View.UI.HUD.Elements.Buttons.CurrencyHudButton ? rooms
                    : back ? rooms | GalraLio.MyGym.View.UI.HUD.HUDMode.Editing | GalraLio.MyGym.View.UI.HUD.HUDMode.Customize
                    : GalraLio.MyGym.View.UI.HUD.HUDMode.Club);
                if (element is GalraLio.MyGym.View.UI.HUD.Elements.Buttons.DailyQuestsHudButton daily)
                    typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.DailyQuestsHudButton).GetField("questsCount", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(daily, Child(Child(daily, "Counter").transform, "questsCount").AddComponent<UnityEngine.UI.Text>());
                if (element is GalraLio.MyGym.View.UI.HUD.Elements.Buttons.CurrencyHudButton currency)
                    typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.CurrencyHudButton).GetField("currency", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(currency, currency.name == CoinsButton ? GalraLio.MyGym.Logic.Currencies.CurrencyType.Coins : GalraLio.MyGym.Logic.Currencies.CurrencyType.FitBucks);
                if (element is GalraLio.MyGym.View.UI.HUD.Elements.Buttons.SimpleHudWindowOpener settings && settings.name == SettingsButton)
                    typeof(GalraLio.MyGym.View.UI.HUD.Elements.Buttons.SimpleHudWindowOpener).GetField("windowType", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(settings, typeof(GalraLio.MyGym.View.UI.WindowTypes.Settings).FullName);
                OwnParts(element);
            }
        }

        /// <summary>
        /// The parts the GUI root's windows that the HUD and the HQ open read when they open and
        /// start: the bank's grid of packs, which it sizes to fit, and the achievements' scroll
        /// view, which scrolls their list of items (a UI object, whose position it sets); the daily
        /// quests window's panels, one for each item its list gets (its collection binding's
        /// template), each a flipping panel whose Flip the quest's Flip event calls (the template's
        /// event binding); the daily quests window's parts and its backpack's, their own (the claim
        /// button with the canvas group its fade-in reads, hidden until the backpack opens; its
        /// click claims), the backpack opening and its bar moving as the view model's events say
        /// (the prefab's event bindings); the settings window's legal text pop-up; the visited
        /// gym's likes panel's like toggle and count; the owner's repair panel's ask button; the
        /// friends window's tab toggles.
        /// </summary>
        private static void GuiParts(GameObject[] made)
        {
            foreach (var settings in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.Windows.General.SettingsWindowViewModel>(true))) LegalTextPopUp(settings);
            foreach (var daily in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.Windows.Quests.DailyQuestsWindowViewModel>(true)))
                daily.DailyQuests.CollectionChanged += (list, change) =>
                {
                    if (change.Action != UnityWeld.Binding.NotifyCollectionChangedAction.Add) return;
                    var panel = Child(daily, "DailyQuest" + change.NewStartingIndex).AddComponent<GalraLio.MyGym.View.UI.Windows.Quests.FlippingPanel>();
                    new UnityWeld.Binding.EventWatcher(panel, change.NewItems[0], "Flip", "Flip").Connect();
                };
            foreach (var window in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.Windows.Quests.DailyQuestsWindow>(true)))
            {
                OwnParts(window);
                var backpack = window.GetComponentInChildren<GalraLio.MyGym.View.UI.Quests.BackPackView>(true);
                OwnParts(backpack);
                var claim = backpack.transform.Find("claimButton").gameObject;
                claim.AddComponent<CanvasGroup>();
                claim.SetActive(false);
                claim.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(backpack.OnClaimClicked);
                var daily = window.GetComponent<GalraLio.MyGym.View.UI.Windows.Quests.DailyQuestsWindowViewModel>();
                new UnityWeld.Binding.EventWatcher(backpack, daily, "OpenBackpack", "StartBackpackOpening").Connect();
                new UnityWeld.Binding.EventWatcher(backpack, daily, "BackpackRefreshed", "OnBackpackUpdated").Connect();
                // The open clip (not here): its event as the animator is set to its open state.
                var animator = backpack.transform.Find("presentAnimator").GetComponent<Animator>();
                daily.OpenBackpack += quest => { if (animator.GetBool("isAtOpenState")) backpack.OnBackpackOpenedEvent(); };
            }
            // The visited gym's likes panel: its like toggle, bound both ways to the view model's
            // AlreadyLiked (the like itself), and its count, bound to Likes (the prefab's bindings).
            foreach (var likes in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.HUD.Elements.LikesPanelViewModel>(true)))
            {
                var like = Child(likes, "LikeToggle");
                like.AddComponent<UnityEngine.UI.Toggle>();
                BindBothWays(like, "LikesPanelViewModel.AlreadyLiked", "Toggle.isOn", "Toggle.onValueChanged");
                var count = Child(likes, "likesCount");
                count.AddComponent<UnityEngine.UI.Text>();
                BindOneWay(count, "LikesPanelViewModel.Likes", "Text.text");
            }
            // The owner's repair panel's ask button: its click asks friends for help (the prefab's
            // event binding); it is off once help is asked (HelpAlreadyRequested, the prefab's binding).
            foreach (var repair in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.HUD.Repair.RepairPanelViewModel>(true)))
            {
                var ask = Child(repair, "btnAskForHelp");
                ask.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(repair.AskForHelp);
                repair.PropertyChanged += (model, change) => { if (change.PropertyName == nameof(repair.HelpAlreadyRequested)) ask.SetActive(!repair.HelpAlreadyRequested); };
            }
            // The friends window's tabs: a toggle group with a toggle for each tab, in the order of
            // the tab types, bound both ways to the view model's CurrentTab (the prefab's binding).
            foreach (var friends in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.Windows.Friends.FriendsWindowViewModel>(true)))
            {
                var tabs = Child(friends, "Tabs");
                var group = tabs.AddComponent<GalraLio.MyGym.View.Actions.ToggleGroupWithEvents>();
                foreach (var tab in new[] { GalraLio.MyGym.View.UI.Windows.Friends.FriendsTabType.Friends, GalraLio.MyGym.View.UI.Windows.Friends.FriendsTabType.Followers, GalraLio.MyGym.View.UI.Windows.Friends.FriendsTabType.FindFriends })
                    Child(group, tab + "Tab").AddComponent<UnityEngine.UI.Toggle>().group = group;
                BindBothWays(tabs, "FriendsWindowViewModel.CurrentTab", "ToggleGroupWithEvents.CurrentIndex", "ToggleGroupWithEvents.OnToggledItemIndexChanged");
            }
            foreach (var bank in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.Windows.BankWindow>(true)))
                Child(bank, "Packs").AddComponent<UnityEngine.UI.GridLayoutGroup>();
            foreach (var achievements in made.SelectMany(r => r.GetComponentsInChildren<RankAchievmentsView>(true)))
            {
                Child(achievements, "Scroll").AddComponent<UnityEngine.UI.ScrollRect>().content = achievements.transform.Find("items").gameObject.AddComponent<RectTransform>();
            }
        }

        /// <summary>
        /// The parts a component's empty serialized fields name (components and objects), each its
        /// own blank child named for the field.
        /// </summary>
        private static void OwnParts(Component component)
        {
            for (var type = component.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                             .Where(f => (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && f.GetCustomAttribute<InjectAttribute>() == null && !f.IsInitOnly))
                {
                    if (field.FieldType == typeof(GameObject) && field.GetValue(component) as GameObject == null)
                        field.SetValue(component, Child(component, field.Name));
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(component) as Component == null)
                        field.SetValue(component, typeof(Transform).IsAssignableFrom(field.FieldType) ? Child(component, field.Name).transform : Child(component, field.Name).AddComponent(field.FieldType));
                }
        }

        /// <summary>
        /// The juice bar's fruit trees, in its room object, each named for its tree of the fruit
        /// trees table (the juice bar presenter finds them by name), in a row behind the stools,
        /// with the state machine that plays their fruits (blank: its animation is not here).
        /// </summary>
        private static void FruitTrees(GameObject[] made)
        {
            foreach (var conductor in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Rooms.RoomConductor>(true)).Where(c => c.name == GalraLio.MyGym.Data.Room.RoomType.JuiceBar.ToString()))
            {
                var trees = GalraLio.MyGym.Data.DataTables.instance.fruitTrees.Select(t => t.name).ToList();
                for (int i = 0; i < trees.Count; i++)
                {
                    var tree = Child(conductor.roomObject != null ? conductor.roomObject.transform : conductor.transform, trees[i]);
                    tree.transform.localPosition = new Vector3(2f + 2f * i, 0f, 5f);
                    tree.AddComponent<GalraLio.MyGym.View.Actors.FruitTreeActor>();
                    Child(tree.transform, "Fsm").AddComponent<PlayMakerFSM>();
                    Link(new[] { tree });
                }
            }
        }

        /// <summary>
        /// The parts the HQ window (a prefab, opened from the city's HQ) reads when it opens: its
        /// categories (staff, leaderboards, achievements; each opens its window); the wheel of
        /// fortune window's wheel, which its view model spins (12 slots as the wheel's table, one
        /// curve; values chosen for this build); the special offers window's generic offer, a
        /// prefab of its own (an asset, blank from Resources, not a child of the window), which the
        /// window copies for the offer it shows; the terms of use and settings windows' legal text
        /// pop-ups; the trainer info window's name field ("name", bound both ways to the trainer's
        /// name, which its end of edit sets); the InApp window's animation view.
        /// </summary>
        private static void WindowParts()
        {
            var hq = Resources.Load<GameObject>("Windows/HqWindow");
            if (hq != null && hq.GetComponentInChildren<HqCategoryViewModel>(true) == null)
            {
                foreach (var category in new[] { PlayMakerWindowType.Trainers, PlayMakerWindowType.Leaderboard, PlayMakerWindowType.RankAchievements })
                    Child(hq.transform, category.ToString()).AddComponent<HqCategoryViewModel>().WindowToOpen = category;
            }
            var wof = Resources.Load<GameObject>("Windows/WOFWindow");
            if (wof != null && wof.GetComponentInChildren<GalraLio.MyGym.View.WheelOfFortune.SpinWheel>(true) == null)
            {
                var wheel = Child(wof.transform, "Wheel").AddComponent<GalraLio.MyGym.View.WheelOfFortune.SpinWheel>();
                typeof(GalraLio.MyGym.View.WheelOfFortune.SpinWheel).GetField("wheelSize", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wheel, 12);
                typeof(GalraLio.MyGym.View.WheelOfFortune.SpinWheel).GetField("animationCurves", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(wheel, new List<AnimationCurve> { new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)) });
            }
            var trainerInfo = Resources.Load<GalraLio.MyGym.Trainers.Windows.TrainerInfoWindowViewModel>("Windows/TrainerInfoWindow");
            if (trainerInfo != null && trainerInfo.GetComponentInChildren<UnityEngine.UI.InputField>(true) == null)
            {
                var name = Child(trainerInfo, "name");
                name.AddComponent<UnityEngine.UI.InputField>();
                BindBothWays(name, "TrainerInfoWindowViewModel.NameOfPerson", "InputField.text", "InputField.onEndEdit");
            }
            // The InApp window's animation view, which hands itself to the view model's AnimationView
            // (the prefab's binding).
            var inApp = Resources.Load<GalraLio.MyGym.View.UI.Windows.InAppSuccessfulWindowViewModel>("Windows/InAppSuccessfulWindow");
            if (inApp != null && inApp.GetComponent<GalraLio.MyGym.View.UI.Windows.InAppSuccessfulWindowAnimationView>() == null)
            {
                OwnParts(inApp.gameObject.AddComponent<GalraLio.MyGym.View.UI.Windows.InAppSuccessfulWindowAnimationView>());
                BindOneWay(inApp.gameObject, "InAppSuccessfulWindowAnimationView.AnimationView", "InAppSuccessfulWindowViewModel.AnimationView");
            }
            LegalTextPopUp(Resources.Load<GalraLio.MyGym.Core.Legal.Views.TermsOfUseWindowViewModel>("Windows/TermsOfUseWindow"));
            LegalTextPopUp(Resources.Load<GalraLio.MyGym.View.UI.Windows.General.SettingsWindowViewModel>("Windows/SettingsWindow"));
            var offers = Resources.Load<GalraLio.MyGym.View.UI.Windows.Offers.SpecialOffersViewModel>("Windows/SpecialOffersWindow");
            var offerField = typeof(GalraLio.MyGym.View.UI.Windows.Offers.SpecialOffersViewModel).GetField("genericOfferPrefab", BindingFlags.Instance | BindingFlags.NonPublic);
            if (offers != null && offerField.GetValue(offers) is Component template && template.transform.parent == offers.transform)
            {
                Object.DestroyImmediate(template.gameObject);
                var offer = Resources.Load<GameObject>("Player/GenericOffer");
                offer.AddComponent<RectTransform>();
                offerField.SetValue(offers, offer.AddComponent<GalraLio.MyGym.View.UI.Windows.Offers.OfferViewModel>());
                Link(new[] { offer });
            }
        }

        /// <summary>
        /// The legal text pop-up of a window whose view model asks for a legal text (the terms of
        /// use', the settings'): its view model, which ShowText fades in with the text, bound to the
        /// window view model's LegalTextRequested event (the prefab's event binding).
        /// </summary>
        private static void LegalTextPopUp(Component window)
        {
            if (window == null || window.GetComponentInChildren<GalraLio.MyGym.Core.Legal.Views.LegalTextPopUpViewModel>(true) != null) return;
            var popUp = Child(window, "LegalTextPopUp");
            popUp.AddComponent<CanvasGroup>();
            popUp.AddComponent<GalraLio.MyGym.Core.Legal.Views.LegalTextPopUpViewModel>();
            var binding = popUp.AddComponent<UnityWeld.Binding.ViewModelEventBinding>();
            binding.viewModelEventName = window.GetType().Name + ".LegalTextRequested";
            binding.uiMethodName = nameof(GalraLio.MyGym.Core.Legal.Views.LegalTextPopUpViewModel) + "." + nameof(GalraLio.MyGym.Core.Legal.Views.LegalTextPopUpViewModel.ShowText);
        }

        /// <summary>
        /// The add-ons' scene objects, which InstantiateSceneObjectsFromModulesCommand puts into the
        /// game scene from the Resources "Installers/&lt;add-on&gt;" assets (a SceneObjectInstaller
        /// each, made here, as the prefabs it refers to are not here): the Xmas add-on's tree and
        /// Santa, each a prefab (blank, from Resources) in the city.
        /// </summary>
        private static void AddModuleInstallers()
        {
            var objects = new Dictionary<string, GameObject[]>
            {
                ["Addons.Xmas"] = new[] { XmasTree(), Santa() },
            };
            var placement = typeof(GalraLio.MyGym.Modules.SceneObjectInstaller).GetNestedType("ObjectPlacement", BindingFlags.NonPublic);
            foreach (var addon in objects)
            {
                var placements = Array.CreateInstance(placement, addon.Value.Length);
                for (int i = 0; i < addon.Value.Length; i++)
                {
                    var item = Activator.CreateInstance(placement, true);
                    placement.GetField("Path").SetValue(item, "City1");
                    placement.GetField("GameObject").SetValue(item, addon.Value[i]);
                    placements.SetValue(item, i);
                }
                var installer = ScriptableObject.CreateInstance<GalraLio.MyGym.Modules.SceneObjectInstaller>();
                typeof(GalraLio.MyGym.Modules.SceneObjectInstaller).GetField("objects", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(installer, placements);
                Resources.AddAsset("Installers/" + addon.Key, installer);
            }
        }

        /// <summary>
        /// The Xmas tree: its view, the point its icon stands on, its gift spawner's and restorer's
        /// state machines, its animator, and an overhead icon (a button) for each of its states.
        /// The state machines are prefabs of their own (blank, from Resources; a copy of a machine
        /// takes its graph but not its variables, the restorer's arrays): the spawner, at "ADD N
        /// GIFTS" and "ADD GIFT", places the gifts given under the tree (SaveCollectedGift, once for
        /// each gift the tree can hold: the logic places those waiting and no more; the gifts'
        /// falling and looks are not here); the restorer's gift arrays are as long as the tree's gifts.
        /// </summary>
        private static GameObject XmasTree()
        {
            var prefab = Resources.Load<GameObject>("Player/XmasTree");
            if (prefab.GetComponent<GalraLio.MyGym.Modules.Xmas.Tree.TreeView>() != null) return prefab;
            var tree = prefab.AddComponent<GalraLio.MyGym.Modules.Xmas.Tree.TreeView>();
            int gifts = new GalraLio.MyGym.Modules.Xmas.XmasConfig().GiftsLimit;
            var spawner = Resources.Load<GameObject>("Player/XmasGiftSpawner").AddComponent<PlayMakerFSM>();
            spawner.Fsm.AddState("Waiting");
            spawner.Fsm.AddState("PlaceGifts", Enumerable.Range(0, gifts).Select(_ => (HutongGames.PlayMaker.FsmStateAction)new GalraLio.MyGym.Modules.Xmas.Tree.SaveCollectedGift { viewId = 0 }).ToArray());
            foreach (var given in new[] { "ADD N GIFTS", "ADD GIFT" }) spawner.Fsm.AddGlobalTransition(given, "PlaceGifts");
            var restorer = Resources.Load<GameObject>("Player/XmasGiftRestorer").AddComponent<PlayMakerFSM>();
            foreach (var array in new[] { "GiftPosV3Array", "GiftRotV3Array", "GiftType" }) restorer.FsmVariables.GetFsmArray(array).Values = new object[gifts];
            typeof(GalraLio.MyGym.Modules.Xmas.Tree.TreeView).GetField("giftSpawner", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tree, spawner);
            typeof(GalraLio.MyGym.Modules.Xmas.Tree.TreeView).GetField("giftRestorer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tree, restorer);
            OwnParts(tree);
            typeof(GalraLio.MyGym.Modules.Xmas.Tree.TreeView).GetField("overheadIcons", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tree,
                Enum.GetValues(typeof(GalraLio.MyGym.Modules.Xmas.Tree.XmasTreeIcon)).Cast<GalraLio.MyGym.Modules.Xmas.Tree.XmasTreeIcon>()
                    .Where(state => state != GalraLio.MyGym.Modules.Xmas.Tree.XmasTreeIcon.NoIcon)
                    .Select(state => new GalraLio.MyGym.Modules.Xmas.Tree.TreeStateOverheadIcon { State = state, Prefab = PlainIcon("XmasTreeIcon" + state, typeof(UnityEngine.UI.Button)) })
                    .ToList());
            Link(new[] { prefab });
            return prefab;
        }

        /// <summary>Santa: his view, the point his icon stands on and his icon (a button).</summary>
        private static GameObject Santa()
        {
            var prefab = Resources.Load<GameObject>("Player/Santa");
            if (prefab.GetComponent<GalraLio.MyGym.Modules.Xmas.Santa.SantaView>() != null) return prefab;
            var santa = prefab.AddComponent<GalraLio.MyGym.Modules.Xmas.Santa.SantaView>();
            santa.iconAnchor = Child(santa, "iconAnchor").transform;
            typeof(GalraLio.MyGym.Modules.Xmas.Santa.SantaView).GetField("iconPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(santa, PlainIcon("SantaIcon", typeof(UnityEngine.UI.Button)));
            Link(new[] { prefab });
            return prefab;
        }

        /// <summary>A plain overhead icon (a prefab, blank from Resources) with the parts it is found with.</summary>
        private static GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon PlainIcon(string name, params Type[] parts)
        {
            var prefab = Resources.Load<GameObject>("Player/" + name);
            var icon = prefab.GetComponent<GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon>();
            if (icon != null) return icon;
            prefab.AddComponent<RectTransform>();
            foreach (var part in parts) prefab.AddComponent(part);
            icon = prefab.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon>();
            Link(new[] { prefab });
            return icon;
        }

        /// <summary>The logic that GameModeContext binds in full play only.</summary>
        private static readonly Type[] MainGameOnly =
        {
            typeof(GalraLio.MyGym.Logic.SportAgency.Facade.LogicSportAgency), typeof(GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade.SportLaneQuestLogic),
            typeof(GalraLio.MyGym.Logic.Facades.SportsmanTrainingLogic), typeof(GalraLio.MyGym.Logic.Notifications.LogicNotifications),
            typeof(GalraLio.MyGym.Logic.Facades.SportTimeQuestLogic),
        };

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
                .Where(t => typeof(GalraLio.MyGym.Presentation.Base.BasePresenter).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !t.Name.EndsWith(otherMode, StringComparison.Ordinal))
                // A friend's gym holds no presenter of a logic bound in full play only.
                .Where(t => mode == "Game" || !t.GetProperties().Any(p => p.Name == "logic" && MainGameOnly.Contains(p.PropertyType)))
                // The providers first (rooms, characters, equipment…): the others use them from their own Awake and Start.
                .OrderBy(t => t.GetInterfaces().Any(i => i.Namespace == "GalraLio.MyGym.Presentation.Providers") ? 0 : 1);
            var child = new GameObject("Presenters");
            child.transform.SetParent(prefab.transform, false);
            foreach (var presenter in presenters) child.AddComponent(presenter);
            foreach (var equipment in child.GetComponents<GalraLio.MyGym.Presentation.Facades.PresentationEquipmentManagerBase>())
            {
                equipment.prefabsList = EquipmentPrefabs();
                equipment.deliveryPrefabs = new GalraLio.MyGym.Presentation.Facades.DeliveryPrefab[0];
                equipment.repairPrefabs = new GalraLio.MyGym.Presentation.Facades.RepairPrefab[0];
                equipment.hintTextIconPrefab = Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.HintTextIcon>("HintTextIcon");
                equipment.equipmentOverheadIconPrefab = Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>("SingleActionIcon", typeof(UnityEngine.UI.Button));
                // The icon over a machine a friend has fixed (his avatar, a tap takes the fix).
                typeof(GalraLio.MyGym.Presentation.Facades.PresentationEquipmentManagerBase).GetField("fixedEquipIconPrefab", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(equipment, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.FixedEquipIcon>("FixedEquipIcon", typeof(UnityEngine.UI.Button)));
                // The placement panel over a machine being placed (its confirm, cancel, rotate and sell buttons).
                // The spinner shown over a machine pressed long enough to be moved.
                if (equipment is GalraLio.MyGym.Presentation.Facades.PresentationEquipmentManagerGame game)
                {
                    game.equipmentPlacementIcon.prefab = PlacementIcon();
                    game.spinningWheelOverheadIcon.prefab = PlainIcon("SpinningWheelIcon").transform;
                }
            }
            // The assets the presenters refer to (data sets of art that is not here) are blank
            // ones, as Unity loads them; the juicers' order icon is a blank icon prefab.
            foreach (var component in child.GetComponents<Component>())
                for (var type = component.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((field.IsPublic || field.GetCustomAttribute<SerializeField>() != null) && typeof(ScriptableObject).IsAssignableFrom(field.FieldType) &&
                            !field.FieldType.IsAbstract && field.GetValue(component) == null)
                            field.SetValue(component, ScriptableObject.CreateInstance(field.FieldType));
            foreach (var manager in child.GetComponents<GalraLio.MyGym.Presentation.Facades.PresentationCharacterManagerBase>())
                Characters(manager);
            var characters = child.GetComponent<GalraLio.MyGym.Presentation.Facades.PresentationCharacterManagerGame>();
            if (characters != null)
            {
                var holder = (GalraLio.MyGym.View.UI.OverheadUI.Components.Juice.JuicerOrderIcon.Holder)typeof(GalraLio.MyGym.Presentation.Facades.PresentationCharacterManagerGame)
                    .GetField("juicerOrderIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(characters);
                holder.prefab = JuicerOrderIcon();
            }
            // The juice bar's cloud of ready juices, and the icon over its fruit trees (their fruits, their unlock).
            foreach (var juiceBar in child.GetComponents<GalraLio.MyGym.Presentation.Facades.PresentationJuiceBarGame>())
            {
                JuiceCloudHolder(juiceBar);
                typeof(GalraLio.MyGym.Presentation.Facades.PresentationJuiceBarGame).GetField("fruitTreeOverheadIconPrefab", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(juiceBar, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>("SingleActionIcon", typeof(UnityEngine.UI.Button)));
            }
            // The tutorial's arrows: the one put on a UI target, and the overhead one over a scene object.
            foreach (var tutorial in child.GetComponents<GalraLio.MyGym.Presentation.Facades.PresentationTutorial>())
            {
                var type = typeof(GalraLio.MyGym.Presentation.Facades.PresentationTutorial);
                type.GetField("tutorialArrowPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tutorial, Resources.Load<GameObject>("Player/TutorialArrow"));
                var overhead = Resources.Load<GameObject>("Player/TutorialOverheadArrow");
                if (overhead.GetComponent<GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon>() == null) Link(new[] { overhead.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon>().gameObject });
                type.GetField("overheadIconArrowPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tutorial, overhead);
            }
            // The icons over a trainer: his level-up button, his refused (bored) icon and his experience particles.
            foreach (var trainers in child.GetComponents<GalraLio.MyGym.Presentation.Facades.PresentationTrainers>())
            {
                var type = typeof(GalraLio.MyGym.Presentation.Facades.PresentationTrainers);
                type.GetField("characterOverheadIconPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(trainers, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>("SingleActionIcon", typeof(UnityEngine.UI.Button)));
                type.GetField("characterOverheadTrainerLevelUpPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(trainers, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>("SingleActionIcon", typeof(UnityEngine.UI.Button)));
                type.GetField("characterOverheadTrainerXPPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(trainers, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>("TrainerXPIcon", typeof(UnityEngine.UI.Button), typeof(GalraLio.MyGym.View.UI.Trainers.TrainerParticlesXP)));
            }
            return prefab;
        }

        /// <summary>
        /// The character presenter's scene content: its characters setup data set (an asset), one
        /// entry for each kind of person (matched by the person class's name), whose prefab is a
        /// blank character (from Resources) with its actor, navigation agent and animator, blank
        /// body part variations and the animation categories the actor sets; the actors' settings
        /// and the overhead icons' prefabs. Values made up for this build.
        /// </summary>
        private static void Characters(GalraLio.MyGym.Presentation.Facades.PresentationCharacterManagerBase presenter)
        {
            var set = ScriptableObject.CreateInstance<GalraLio.MyGym.View.Actors.Setup.CharactersSetupDataSet>();
            set.charactersSetupData = typeof(GalraLio.MyGym.Logic.Persons.Person).Assembly.GetTypes()
                .Where(t => typeof(GalraLio.MyGym.Logic.Persons.Person).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => CharacterSetup(t, t.Name))
                // The trainers' portraits are asked for by the trainer's info interface.
                .Append(CharacterSetup(typeof(GalraLio.MyGym.Logic.Persons.PersonTrainer), nameof(GalraLio.MyGym.Data.Person.Info.IPersonTrainerInfo)))
                .ToArray();
            var type = typeof(GalraLio.MyGym.Presentation.Facades.PresentationCharacterManagerBase);
            type.GetField("CharactersSetupDataSet", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(presenter, set);
            presenter.ActorSettings = new GalraLio.MyGym.View.Actors.Settings.CharacterActorSettings
            {
                movementSpeeds = new[] { 1.5f, 2.5f, 4f },
                portraitMaterialPolicyName = string.Empty,
            };
            type.GetField("CharacterOverheadIconPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(presenter, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>("SingleActionIcon", typeof(UnityEngine.UI.Button)));
            type.GetField("CharTrainClientOverheadIconPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(presenter, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>("SingleActionIcon", typeof(UnityEngine.UI.Button)));
            type.GetField("CharacterOverheadAnimatedIconPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(presenter, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionAnimatedIcon>("SingleActionAnimatedIcon", typeof(UnityEngine.UI.Button)));
            type.GetField("CharacterOverheadFadingIconPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(presenter, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.AnimatedActionIcon>("AnimatedActionIcon", typeof(UnityEngine.UI.Button)));
            type.GetField("CharacterOverheadIconWithRewardMultiplierPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(presenter, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIconWithRewardMultiplier>("SingleActionIconWithRewardMultiplier", typeof(UnityEngine.UI.Button)));
            type.GetField("HintTextIconPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(presenter, Icon<GalraLio.MyGym.View.UI.OverheadUI.Components.HintTextIcon>("HintTextIcon"));
            // A blank selection cursor for each cursor type.
            presenter.GetType().GetField("cursorPrefabs", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(presenter,
                Enum.GetNames(typeof(GalraLio.MyGym.View.Actors.CharacterCursorType)).Select(name => Resources.Load<GameObject>("Player/CharacterCursor" + name)).ToArray());
        }

        /// <summary>
        /// The setup data of one kind of person (by a type name), with its blank character prefab: a
        /// trainer's or passer-by's actor for those, a visitor's for the others.
        /// </summary>
        private static GalraLio.MyGym.View.Actors.Setup.CharacterSetupData CharacterSetup(Type person, string typeName)
        {
            var prefab = Resources.Load<GameObject>("Player/Character" + person.Name);
            if (prefab.GetComponent<GalraLio.MyGym.View.Actors.CharacterActor>() == null)
            {
                prefab.AddComponent<UnityEngine.AI.NavMeshAgent>();
                prefab.AddComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
                prefab.AddComponent<Animator>();
                prefab.AddComponent<GalraLio.MyGym.View.NavigationHelpers.NavigationController>();
                prefab.AddComponent<GalraLio.MyGym.View.Actors.OverheadUI.CharacterOverheadWorldPositionProvider>();
                prefab.AddComponent(person == typeof(GalraLio.MyGym.Logic.Persons.PersonTrainer) ? typeof(GalraLio.MyGym.View.Actors.CharacterTrainerActor)
                    : person == typeof(GalraLio.MyGym.Logic.Persons.PersonPasserby) ? typeof(GalraLio.MyGym.View.Actors.CharacterPasserbyActor)
                    : typeof(GalraLio.MyGym.View.Actors.CharacterVisitorActor));
                Link(new[] { prefab });
            }
            // Blank body part variations: one set per head mood or body type, each with a blank mesh
            // for every mesh id of the costumes table.
            int meshes = GalraLio.MyGym.Data.DataTables.instance.costumes.Select(c => c.meshId + 1).DefaultIfEmpty(1).Max();
            var part = Resources.Load<GameObject>("Player/CharacterBodyPart");
            GalraLio.MyGym.View.Actors.Setup.CharacterSetupData.BodyPart BodyPart(Type variations) => new GalraLio.MyGym.View.Actors.Setup.CharacterSetupData.BodyPart
            {
                appearanceSets = Enum.GetNames(variations).Select(_ =>
                {
                    var list = ScriptableObject.CreateInstance<GalraLio.MyGym.CustomAssets.Lists.GameObjectsList>();
                    list.array = Enumerable.Repeat(part, meshes).ToArray();
                    return list;
                }).ToArray(),
                baseMaterials = new Material[0],
                clothMaterialParameterName = string.Empty,
            };
            var categories = new[]
            {
                GalraLio.MyGym.View.Actors.Helpers.CharacterBodyController.animCategoryIdlePassive,
                GalraLio.MyGym.View.Actors.Helpers.CharacterBodyController.animCategoryIdleComplete,
                GalraLio.MyGym.View.Actors.Helpers.CharacterBodyController.animCategorySocial,
                GalraLio.MyGym.View.Actors.Helpers.CharacterBodyController.animCategoryEquipment,
                GalraLio.MyGym.View.Actors.Helpers.CharacterBodyController.animCategoryWalking,
            };
            return new GalraLio.MyGym.View.Actors.Setup.CharacterSetupData
            {
                characterTypeKey = new GalraLio.MyGym.View.Actors.Setup.CharacterTypeKey { matchType = GalraLio.MyGym.View.Actors.Setup.CharacterTypeKeyMatchType.TypeNameMatch, typeName = typeName },
                characterPrefab = prefab,
                bodyParts = new[] { BodyPart(typeof(GalraLio.MyGym.Data.Person.PersonAppearance.VisibleMood)), BodyPart(typeof(GalraLio.MyGym.Data.Person.PersonAppearance.BodyType)), BodyPart(typeof(GalraLio.MyGym.Data.Person.PersonAppearance.BodyType)) },
                animationCategoryParameter = "Category",
                animationSelectorParameter = "Animation",
                animationForceSwitchParameter = "ForceSwitch",
                animationsSetup = categories.Select((name, i) => new GalraLio.MyGym.View.Actors.Setup.CharacterSetupData.AnimationsSetupData
                {
                    name = name,
                    mode = GalraLio.MyGym.View.Actors.Setup.CharacterSetupData.AnimationsSetupData.Mode.SetSelectorParameterIndex,
                    categoryParameterValue = i + 1,
                }).ToArray(),
                normalWalkNavigationAreas = new[] { "Walkable" },
                transferNavigationAreas = new[] { "Walkable" },
            };
        }

        /// <summary>
        /// The zones of a room where persons come in, wait, train and go (points in the room's
        /// space; each room has the zones of the persons it is for, which the game finds by name
        /// in the first room holding them: the gym its visitors' and trainers', the juice bar its
        /// juicers', the sport club its sportsmen's, the city its passers-by's; and the queue's
        /// places in a row outside), the limits of the gym's and the juice bar's visitors, and the
        /// juice bar's stools and their trays. Values made up for this build.
        /// </summary>
        private static void PersonZones(GalraLio.MyGym.View.Rooms.RoomConductor conductor, GalraLio.MyGym.Data.Room.RoomSetupData setup)
        {
            var persons = new Dictionary<GalraLio.MyGym.Data.Room.RoomType, string[]>
            {
                [GalraLio.MyGym.Data.Room.RoomType.Club] = new[] { "visitor", "trainer" },
                [GalraLio.MyGym.Data.Room.RoomType.JuiceBar] = new[] { "juicer" },
                [GalraLio.MyGym.Data.Room.RoomType.SportClub] = new[] { "sportsman" },
                [GalraLio.MyGym.Data.Room.RoomType.City] = new[] { "passerby" },
                [GalraLio.MyGym.Data.Room.RoomType.JuiceCafe] = new string[0],
            };
            var names = persons[setup.roomType]
                .SelectMany(p => new[] { p + "_spawn", p + "_despawn", p + "_lobby", p + "_spawn_tutorial", p + "_lobby_tutorial", p + "_idle" });
            conductor.zones = names.Select((name, i) => new GalraLio.MyGym.View.Rooms.RoomZone { name = name, position = name.Contains("_spawn") || name.Contains("_despawn") ? new Vector2(-1f, 1f + i % 6) : new Vector2(2f + i % 6, 2f + i % 6) })
                .Concat(Enumerable.Range(0, 4).Select(i => new GalraLio.MyGym.View.Rooms.RoomZone { name = "queue_" + i, position = new Vector2(-2f - i, 1f) }))
                .ToArray();
            if (setup.roomType != GalraLio.MyGym.Data.Room.RoomType.Club && setup.roomType != GalraLio.MyGym.Data.Room.RoomType.JuiceBar) return;
            // The juice bar's stools (its static equipment), of the estate type its juicers drink at.
            if (setup.roomType == GalraLio.MyGym.Data.Room.RoomType.JuiceBar)
            {
                var drink = GalraLio.MyGym.Data.DataTables.instance.juiceRecipes.Select(r => r.exercise_id).FirstOrDefault();
                var stoolType = GalraLio.MyGym.Data.DataTables.instance.estateTypes.Values.FirstOrDefault(e => e.exercisesIds.Contains(drink));
                // The trays where a served juice stands (the presenter's points, named for each stool).
                var trays = Child(conductor, "_JuiceTrays");
                for (int i = 0; stoolType != null && i < 3; i++)
                {
                    Child(trays.transform, "JuiceBarStool_" + i);
                    var stool = Child(conductor.roomObject != null ? conductor.roomObject.transform : conductor.transform, "JuiceBarStool_" + i);
                    stool.transform.localPosition = new Vector3(2f + 2f * i, 0f, 2f);
                    stool.AddComponent<MeshRenderer>();
                    var actor = stool.AddComponent<GalraLio.MyGym.View.Actors.EquipmentWorkstationActor>();
                    actor.estateType = stoolType.id;
                    actor.size = new GalraLio.MyGym.Rooms.RoomCoordinates(1, 1);
                    actor.editable = false;
                    Link(new[] { stool });
                }
            }
            // The juice bar's tutorial seats a juicer of its own: the bar brings none while a tutorial runs.
            foreach (var value in new[] { ("roomLimit", (object)3), ("queueLimit", 2), ("queueRunPlaces", 1), ("queueSpawnChance", 2f), ("noSpawnInTutorial", setup.roomType == GalraLio.MyGym.Data.Room.RoomType.JuiceBar) })
                typeof(GalraLio.MyGym.Data.Room.RoomSetupData).GetField(value.Item1, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(setup, value.Item2);
        }

        /// <summary>A trainer's client slot: its view's named parts and its three task marks, to do and done.</summary>
        private static void ClientSlot(GameObject slot)
        {
            ViewItems.Make(slot, typeof(GalraLio.MyGym.View.UI.Trainers.TrainerClientInfoView));
            for (int task = 1; task <= 3; task++)
            {
                Child(slot.transform, "task" + task).AddComponent<GalraLio.MyGym.View.UI.Base.UIGenericViewItem>();
                Child(slot.transform, "taskDone" + task).AddComponent<GalraLio.MyGym.View.UI.Base.UIGenericViewItem>();
            }
            slot.AddComponent<GalraLio.MyGym.View.UI.Trainers.TrainerClientInfoView>();
        }

        /// <summary>
        /// An icon shown over a machine (a hint, the tap to confirm its assembly), a prefab (an
        /// asset, blank from Resources): its overhead icon, the parts it is found with and its
        /// own blank parts.
        /// </summary>
        private static T Icon<T>(string name, params Type[] parts) where T : Component
        {
            var prefab = Resources.Load<GameObject>("Player/" + name);
            var icon = prefab.GetComponent<T>();
            if (icon != null) return icon;
            prefab.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon>();
            foreach (var part in parts) prefab.AddComponent(part);
            icon = prefab.AddComponent<T>();
            Link(new[] { prefab });
            return icon;
        }

        /// <summary>
        /// The placement panel over a machine being placed, a prefab (an asset, blank from
        /// Resources): its overhead icon and its four buttons, each on its own child.
        /// </summary>
        private static GalraLio.MyGym.View.UI.OverheadUI.Components.EquipmentPlacementIcon PlacementIcon()
        {
            var prefab = Resources.Load<GameObject>("Player/EquipmentPlacementIcon");
            var icon = prefab.GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.EquipmentPlacementIcon>();
            if (icon != null) return icon;
            prefab.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon>();
            icon = prefab.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.EquipmentPlacementIcon>();
            foreach (var button in new[] { "confirmButton", "cancelButton", "rotateButton", "sellButton" })
                typeof(GalraLio.MyGym.View.UI.OverheadUI.Components.EquipmentPlacementIcon).GetField(button, BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(icon, Child(prefab.transform, button).AddComponent<UnityEngine.UI.Button>());
            Link(new[] { prefab });
            return icon;
        }

        /// <summary>
        /// The equipment presenter's actor prefab lists (assets, blank from Resources), one for each
        /// EstateType subtype value in its order (a value of two names has one): at each resource
        /// id a blank actor of one cell (a size made up for this build) with its model's renderer,
        /// a decor actor for decor and a workstation actor otherwise.
        /// </summary>
        private static GalraLio.MyGym.CustomAssets.Lists.GameObjectsList[] EquipmentPrefabs()
        {
            const int resourceIds = 16;
            return Enum.GetValues(typeof(GalraLio.MyGym.Data.Estate.EstateType.Subtype)).Cast<GalraLio.MyGym.Data.Estate.EstateType.Subtype>().Distinct().Select(subtype =>
            {
                var prefab = Resources.Load<GameObject>("Player/Equipment" + subtype);
                var actor = prefab.GetComponent<GalraLio.MyGym.View.Actors.EquipmentActor>();
                if (actor == null)
                {
                    actor = subtype == GalraLio.MyGym.Data.Estate.EstateType.Subtype.Decor
                        ? prefab.AddComponent<GalraLio.MyGym.View.Actors.EquipmentDecorActor>()
                        : prefab.AddComponent<GalraLio.MyGym.View.Actors.EquipmentWorkstationActor>();
                    actor.size = new GalraLio.MyGym.Rooms.RoomCoordinates(1, 1);
                    prefab.AddComponent<MeshRenderer>();
                    // The point its overhead icons (the placement panel) stand on.
                    prefab.AddComponent<GalraLio.MyGym.View.Actors.OverheadUI.EquipmentOverheadWorldPositionProvider>();
                    Link(new[] { prefab });
                }
                var list = ScriptableObject.CreateInstance<GalraLio.MyGym.CustomAssets.Lists.GameObjectsList>();
                list.array = Enumerable.Repeat(prefab, resourceIds).ToArray();
                return list;
            }).ToArray();
        }

        /// <summary>
        /// The item prefab of a list view (UIBaseViewList of an item type), an asset (blank from
        /// Resources): the item, with the named parts its code asks for, and the button a tap on
        /// the row clicks.
        /// </summary>
        private static GameObject ListItem(Type list)
        {
            var type = list;
            while (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(GalraLio.MyGym.View.UI.Base.UIBaseViewList<>)) type = type.BaseType;
            var item = type.GetGenericArguments()[0];
            var prefab = Resources.Load<GameObject>("Player/" + item.FullName);
            if (prefab.GetComponent(item) != null) return prefab;
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<UnityEngine.UI.Button>();
            if (ViewItems.IsGenericView(item)) ViewItems.Make(prefab, item);
            // The parts the cost list's mediator sets on its rows.
            if (list == typeof(GalraLio.MyGym.View.UI.CostViewSubList)) ViewItems.Make(prefab, list);
            // The parts a level-up slot finds below it by name.
            if (item == typeof(LevelUpUnlockItem))
            {
                Child(prefab.transform, "Expand");
                Child(prefab.transform, "Capacity");
                Child(Child(prefab.transform, "Coins").transform, "CoinsTxt").AddComponent<UnityEngine.UI.Text>();
                var resources = Child(prefab.transform, "Resources");
                resources.AddComponent<UnityEngine.UI.Image>();
                Child(resources.transform, "Count").AddComponent<UnityEngine.UI.Text>();
                ((LevelUpUnlockItem)prefab.AddComponent(item)).wallFloorItemPrefab = WallFloorItem();
                Link(new[] { prefab });
                return prefab;
            }
            // A trainer's row of the trainers' list holds its four client slots, as the HUD's trainer panel.
            if (item == typeof(GalraLio.MyGym.View.UI.Trainers.TrainersViewItem))
                for (int i = 0; i < GalraLio.MyGym.Data.Person.PersonTrainerData.maxClients; i++)
                {
                    ClientSlot(Child(prefab.transform, "TrainerClientSlot_" + i));
                }
            prefab.AddComponent(item);
            Link(new[] { prefab });
            return prefab;
        }

        /// <summary>
        /// A wall or floor paint's picture (a prefab, blank from Resources): the layouts for a
        /// floor, a wall and both, each with the images it finds by name.
        /// </summary>
        private static GameObject WallFloorItem()
        {
            var prefab = Resources.Load<GameObject>("Player/WallFloorItem");
            if (prefab.GetComponent<GalraLio.MyGym.View.UI.Shop.ShopScrollViewItemWallFloor>() != null) return prefab;
            foreach (var name in new[] { "Floor_Item", "Wall_Item" })
                Child(Child(prefab.transform, name).transform, "ImgIcon").AddComponent<UnityEngine.UI.Image>();
            var both = Child(prefab.transform, "WallFloor_Item");
            Child(both.transform, "ImgFloorIcon").AddComponent<UnityEngine.UI.Image>();
            Child(Child(both.transform, "WallClipper").transform, "ImgWallIconTall").AddComponent<UnityEngine.UI.Image>();
            Child(both.transform, "ImgWallIconSq").AddComponent<UnityEngine.UI.Image>();
            prefab.AddComponent<GalraLio.MyGym.View.UI.Shop.ShopScrollViewItemWallFloor>();
            return prefab;
        }

        /// <summary>
        /// The juicers' order icon, a prefab (an asset, blank from Resources): the icon, its drop
        /// target, and the row of order items that is dragged onto it.
        /// </summary>
        private static GalraLio.MyGym.View.UI.OverheadUI.Components.Juice.JuicerOrderIcon JuicerOrderIcon()
        {
            var prefab = Resources.Load<GameObject>("Player/JuicerOrderIcon");
            var icon = prefab.GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.Juice.JuicerOrderIcon>();
            if (icon != null) return icon;
            prefab.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon>();
            prefab.AddComponent<GalraLio.MyGym.View.UI.Juice.JuiceDropHandler>();
            ViewItems.Make(prefab, typeof(GalraLio.MyGym.View.UI.OverheadUI.Components.Juice.JuicerOrderIcon));
            var row = Child(prefab.transform, "items");
            row.AddComponent<UnityEngine.UI.Image>();
            row.AddComponent<GalraLio.MyGym.View.UI.Juice.JuiceOrderDragHandler>();
            var item = prefab.transform.Find("item");
            item.SetParent(row.transform, false);
            ViewItems.Make(item.gameObject, typeof(GalraLio.MyGym.View.UI.OverheadUI.Components.Juice.JuicerOrderIconItem));
            item.gameObject.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.Juice.JuicerOrderIconItem>();
            // The order's reward, shown on the icon.
            var reward = Child(prefab.transform, "reward");
            reward.AddComponent<GalraLio.MyGym.View.UI.QuestRewardView>();
            return prefab.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.Juice.JuicerOrderIcon>();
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

        /// <summary>
        /// The parts the customize window (GymCustomizeWindow) paints with: the camera's pivot (its
        /// parent, CameraSetup) and zoom curves, which set it 5 units from the pivot looking down at
        /// 50 degrees on the floor it picks tiles on (values chosen for this build), and its UI
        /// camera (CameraController.uiCamera), which sees the UI's world points as screen points;
        /// each block-grid room's floor canvas (BlockGridRoomView.floorCanvas, where its
        /// FloorBuilder lays the tiles) with the selected tile's border and the selected wall's,
        /// its floor's blank sprite (defaultFloorSprite, which a cancelled paint goes back to) and
        /// its wall parts (BlockGridRoomView.wallParts, WallParts); and the window's list of
        /// interior items (GymCustomizeViewModel.poolPreset, a prefab part): a scroll view with its
        /// Viewport/Content, its first item slot (a DraggableItemWrapper holding an
        /// InteriorDraggable) and three slots in all.
        /// </summary>
        private static void CustomizeParts(GameObject[] made)
        {
            foreach (var camera in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.CameraHelpers.CameraController>(true)))
            {
                typeof(GalraLio.MyGym.View.CameraHelpers.CameraController).GetField("cameraSetupTransform", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(camera, camera.transform.parent);
                CameraParts(camera);
                camera.cameraZoom.zoomDistanceCurve = new AnimationCurve(new Keyframe(0f, 5f));
                camera.cameraZoom.zoomRotationCurve = new AnimationCurve(new Keyframe(0f, 50f));
                var ui = Child(camera.transform.root, "UI Camera").AddComponent<Camera>();
                ui.orthographic = true;
                ui.orthographicSize = Screen.height / 2f;
                ui.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);
                typeof(GalraLio.MyGym.View.CameraHelpers.CameraController).GetField("uiCamera", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(camera, ui);
            }
            foreach (var room in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView>(true)))
            {
                var canvas = Child(room, "FloorCanvas").AddComponent<Canvas>();
                var border = Child(canvas, "FloorSelection");
                var borderRoot = Child(border.transform, "Border");
                typeof(GalraLio.MyGym.View.Selections.SelectionBorder).GetField("root", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(border.AddComponent<GalraLio.MyGym.View.Selections.FloorSelectionBorder>(), borderRoot.transform);
                typeof(GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView).GetField("floorCanvas", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(room, canvas);
                typeof(GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView).GetField("defaultFloorSprite", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(room, Resources.Load<Sprite>("Player/FloorSprite"));
                var wallBorder = Child(canvas, "WallSelection");
                typeof(GalraLio.MyGym.View.Selections.SelectionBorder).GetField("root", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(wallBorder.AddComponent<GalraLio.MyGym.View.Selections.WallSelectionBorder>(), Child(wallBorder.transform, "Border").transform);
                typeof(GalraLio.MyGym.View.Rooms.BlockGridRoom.BlockGridRoomView).GetField("wallParts", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(room, WallParts(room.GetComponent<GalraLio.MyGym.View.Rooms.RoomConductor>()));
            }
            var window = Resources.Load<GalraLio.MyGym.View.UI.Windows.Customize.GymCustomizeViewModel>("Windows/GymCustomizeWindow");
            var presetField = typeof(GalraLio.MyGym.View.UI.Windows.Customize.GymCustomizeViewModel).GetField("poolPreset", BindingFlags.Instance | BindingFlags.NonPublic);
            var preset = window == null ? null : (GalraLio.Shared.Views.UI.PooledScrollRect)presetField.GetValue(window);
            if (preset == null || preset.transform.Find("Viewport") != null) return;
            var content = Child(Child(preset, "Viewport").transform, "Content").AddComponent<RectTransform>();
            var slot = Child(content, "Item");
            slot.AddComponent<RectTransform>();
            slot.AddComponent<CanvasGroup>();
            slot.AddComponent<GalraLio.Shared.Views.UI.DraggableItemWrapper>().Content = content;
            var item = Child(slot.transform, "Draggable");
            item.AddComponent<RectTransform>();
            item.AddComponent<GalraLio.Shared.Views.UI.InteriorDraggable>();
            typeof(GalraLio.Shared.Views.UI.PooledScrollRect).GetField("wrappersCount", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(preset, 3);
        }

        /// <summary>
        /// A block-grid room's wall parts (prefabs, blank from Resources), one for each kind of
        /// border its OuterWallsBuilder builds around the unlocked blocks (each must have its part,
        /// which the builder removes again as the room grows): a full wall, its part standing at
        /// the block's middle and turned to the side it closes, has its wall sector (the paint's
        /// surface, with its sprite renderer, its own blank sprite, which a cancelled paint goes
        /// back to, and a box that takes the rays at it) along the side, half a block high;
        /// corners and gaps are blank parts. Sizes chosen for this build.
        /// </summary>
        private static GalraLio.MyGym.View.Rooms.BlockGridRoom.WallPrefab[] WallParts(GalraLio.MyGym.View.Rooms.RoomConductor conductor)
        {
            float side = conductor.RoomSetupDataInfo.blockSize * (conductor.coordsMapper.cellSize > 0 ? conductor.coordsMapper.cellSize : GalraLio.MyGym.View.Rooms.CoordsMapper.defaultCellSize);
            return Enum.GetValues(typeof(GalraLio.Shared.Utils.BorderType)).Cast<GalraLio.Shared.Utils.BorderType>().Select(border =>
            {
                var prefab = Resources.Load<GameObject>("Player/Wall" + border);
                var part = prefab.GetComponent<GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls.WallPart>();
                if (part == null && border == GalraLio.Shared.Utils.BorderType.Full)
                {
                    var sector = Child(prefab.transform, "WallSector");
                    sector.transform.localPosition = new Vector3(0f, side / 4f, side / 2f);
                    sector.AddComponent<SpriteRenderer>();
                    typeof(GalraLio.MyGym.View.TiledSpriteRenderer).GetField("_sprite", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(sector.AddComponent<GalraLio.MyGym.View.TiledSpriteRenderer>(), Resources.Load<Sprite>("Player/WallSprite"));
                    sector.AddComponent<BoxCollider>().size = new Vector3(side, side / 2f, side / 20f);
                    sector.AddComponent<GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls.WallSector>();
                }
                return new GalraLio.MyGym.View.Rooms.BlockGridRoom.WallPrefab { border = border, prefab = part ?? prefab.AddComponent<GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls.WallPart>() };
            }).ToArray();
        }

        /// <summary>
        /// How the camera's pivot moves (values chosen for this build): anywhere within 60 units of
        /// the scene's centre (the rooms are 30 apart), closing on its goal a good part of the way
        /// each frame, and a finger's drag on the screen pans it as far as the floor moved under
        /// the finger; the pivot is a point collider on a kinematic body, which the rooms' trigger
        /// volumes take in.
        /// </summary>
        private static void CameraParts(GalraLio.MyGym.View.CameraHelpers.CameraController camera)
        {
            typeof(GalraLio.MyGym.View.CameraHelpers.CameraController).GetField("cameraMovementRadius", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(camera, 2f * RoomsApart);
            camera.cameraMove.smoothness = 20f;
            camera.cameraMove.moveMultiplier = 1f;
            camera.transform.parent.GetComponent<BoxCollider>().size = Vector3.zero;
            camera.transform.parent.GetComponent<Rigidbody>().isKinematic = true;
        }

        /// <summary>
        /// An overhead icon's prefab (an asset, blank from Resources): the icon, its button and its
        /// picture.
        /// </summary>
        private static T OverheadIcon<T>(string name) where T : GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon
        {
            var prefab = Resources.Load<GameObject>("Player/" + name);
            var icon = prefab.GetComponent<T>();
            if (icon != null) return icon;
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<UnityEngine.UI.Button>();
            prefab.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon>();
            var image = new GameObject("Image");
            image.transform.SetParent(prefab.transform, false);
            image.AddComponent<UnityEngine.UI.Image>();
            icon = prefab.AddComponent<T>();
            Link(new[] { prefab });
            return icon;
        }

        /// <summary>
        /// The parts that the GUI root's views find below them by name or type when they wake and
        /// start (their prefabs' children, whose art is not here), blank.
        /// </summary>
        private static void ViewParts(GameObject[] made)
        {
            foreach (var panel in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.HUD.Skip.SkipPanel>(true))) SkipPanelParts(panel);
            foreach (var confirm in made.SelectMany(r => r.GetComponentsInChildren<ConfirmWnd>(true))) ConfirmWndParts(confirm);
            foreach (var tutorial in made.SelectMany(r => r.GetComponentsInChildren<TutorialMsgView>(true))) TutorialMsgParts(tutorial);
            foreach (var dbg in made.SelectMany(r => r.GetComponentsInChildren<DbgView>(true))) DbgViewParts(dbg);
            foreach (var juice in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.Juice.MakeJuiceView>(true))) MakeJuiceParts(juice);
            foreach (var tooltip in made.SelectMany(r => r.GetComponentsInChildren<TooltipView>(true))) TooltipParts(tooltip);
            foreach (var fx in made.SelectMany(r => r.GetComponentsInChildren<UiFx>(true))) UiFxParts(fx);
            foreach (var training in made.SelectMany(r => r.GetComponentsInChildren<SportsmanTrainingView>(true))) SportsmanTrainingParts(training);
            // The point over the juice bar that its cloud of ready juices stands at, and its
            // counter, where the juices are made: a tap on it shows the juice window (its click
            // trigger's listener, as the scene file's, calls the window's ShowByCityClick).
            foreach (var room in made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.Rooms.RoomConductor>(true)).Where(c => c.name == GalraLio.MyGym.Data.Room.RoomType.JuiceBar.ToString()))
            {
                Child(room, "JuiceCloud").AddComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.Juice.JuiceCloud>();
                var makeJuice = made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.Juice.MakeJuiceView>(true)).First();
                var click = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick };
                click.callback.AddListener(_ => makeJuice.ShowByCityClick());
                Child(room, JuiceBarCounter).AddComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(click);
            }
            // The sport lane quest board: a tap on it shows its window (as the counter's).
            foreach (var board in made.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Where(t => t.name == SportLaneQuestBoard))
            {
                var laneQuest = made.SelectMany(r => r.GetComponentsInChildren<GalraLio.MyGym.View.UI.Quests.SportLaneQuestView>(true)).First();
                var click = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick };
                click.callback.AddListener(_ => laneQuest.ShowByCityClick());
                board.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(click);
            }
        }

        private const string JuiceBarCounter = "JuiceBarCounter";

        /// <summary>
        /// The skip panel's skip icon, beside it, and its button, which pops in by its tween, with
        /// the icon's parts: the bucks' and the ad's pictures, the cost, the button's text, the
        /// time left, its bar and the activity's name.
        /// </summary>
        private static void SkipPanelParts(GalraLio.MyGym.View.UI.HUD.Skip.SkipPanel panel)
        {
            var button = Child(panel, "SkipBtn");
            button.AddComponent<GalraLio.MyGym.View.Actions.LeanTweenTransform>();
            button.AddComponent<UnityEngine.UI.Button>();
            foreach (var image in new[] { "FitBucksIcon", "AdvertisementIcon" }) Child(button.transform, image).AddComponent<UnityEngine.UI.Image>();
            foreach (var text in new[] { "SkipCostTxt", "SkipTxt" }) Child(button.transform, text).AddComponent<UnityEngine.UI.Text>();
            foreach (var text in new[] { "DurationTxt", "ActivityName" }) Child(panel, text).AddComponent<UnityEngine.UI.Text>();
            Child(panel, "Duration").AddComponent<UnityEngine.UI.Slider>();
            panel.gameObject.AddComponent<GalraLio.MyGym.View.UI.HUD.Skip.SkipIcon>();
        }

        /// <summary>
        /// The confirm window's paint picture, from which it makes the one it shows (the one its
        /// field keeps until then is the prefab's).
        /// </summary>
        private static void ConfirmWndParts(ConfirmWnd confirm)
        {
            confirm.wallFloorPrefab = WallFloorItem();
            confirm.wallFloorHasPaint = confirm.wallFloorPrefab.GetComponent<GalraLio.MyGym.View.UI.Shop.ShopScrollViewItemWallFloor>();
        }

        /// <summary>The images of the five shadow parts around the highlighted rect.</summary>
        private static void TutorialMsgParts(TutorialMsgView view)
        {
            foreach (var part in new[] { "leftShadowPart", "rightShadowPart", "topShadowPart", "bottomShadowPart", "centerShadowPart" })
                view.transform.Find(part).gameObject.AddComponent<UnityEngine.UI.Image>();
        }

        /// <summary>
        /// The debug panel's own controls: those of its serialized fields (camera tuning, the
        /// sportsmen toggle), the delete button's image, the level and resources steppers' text and
        /// buttons, and each notification panel's slider and value text.
        /// </summary>
        private static void DbgViewParts(DbgView view)
        {
            foreach (var field in typeof(DbgView).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(f => f.GetCustomAttribute<SerializeField>() != null && typeof(Component).IsAssignableFrom(f.FieldType)))
                field.SetValue(view, Child(view, field.Name).AddComponent(field.FieldType));
            view.transform.Find("languageDropdown").gameObject.AddComponent<UnityEngine.UI.Dropdown>();
            var delete = view.transform.Find("BtnDeleteSave");
            delete.GetComponent<UnityEngine.UI.Button>().targetGraphic = delete.gameObject.AddComponent<UnityEngine.UI.Image>();
            foreach (var stepper in new[] { "ProfileLvl", "Resources" })
            {
                var control = view.transform.Find(stepper);
                Child(control, "Txt").AddComponent<UnityEngine.UI.Text>();
                Child(control, "BtnDec").AddComponent<UnityEngine.UI.Button>();
                Child(control, "BtnInc").AddComponent<UnityEngine.UI.Button>();
            }
            foreach (var panel in view.transform.Cast<Transform>().Where(t => t.name.StartsWith("notificationPanel_", StringComparison.Ordinal)).ToList())
            {
                Child(panel, "Slider").AddComponent<UnityEngine.UI.Slider>();
                Child(panel, "DenominatorValue").AddComponent<UnityEngine.UI.Text>();
            }
        }

        /// <summary>
        /// The juice bar window's first recipe and first order (templates it copies), its recipe
        /// details (a frame holding one ingredient's icon and count) and its drop target.
        /// </summary>
        private static void MakeJuiceParts(GalraLio.MyGym.View.UI.Juice.MakeJuiceView view)
        {
            var recipe = view.transform.Find("recipe1").gameObject;
            ViewItems.Make(recipe, typeof(JuiceRecipeItemView));
            // Its picture is dragged onto the blender, and lets the drop through while it is.
            recipe.transform.Find("icon").gameObject.AddComponent<CanvasGroup>();
            recipe.AddComponent<JuiceRecipeItemView>();
            var order = view.transform.Find("order1").gameObject;
            ViewItems.Make(order, typeof(GalraLio.MyGym.View.UI.Juice.MakeJuiceOrderItemView));
            order.AddComponent<GalraLio.MyGym.View.UI.Juice.MakeJuiceOrderItemView>();
            var details = Child(view, "recipeDetails");
            ViewItems.Make(details, typeof(GalraLio.MyGym.View.UI.Juice.JuiceRecipeDetailsView));
            var ingredient = Child(Child(details.transform, "bg").transform, "Ingredient").transform;
            Child(ingredient, "Icon").AddComponent<UnityEngine.UI.Image>();
            Child(ingredient, "Count").AddComponent<UnityEngine.UI.Text>();
            view.recipeDetails = details.AddComponent<GalraLio.MyGym.View.UI.Juice.JuiceRecipeDetailsView>();
            Child(view, "JuiceDropHandler").AddComponent<GalraLio.MyGym.View.UI.Juice.JuiceDropHandler>();
        }

        /// <summary>
        /// The juice bar presenter's cloud of ready juices over the bar, a prefab (an asset, blank
        /// from Resources): its overhead icon, the button that claims them and the juice image it
        /// copies for each, with its show and hide tweens.
        /// </summary>
        private static void JuiceCloudHolder(GalraLio.MyGym.Presentation.Facades.PresentationJuiceBarGame juiceBar)
        {
            var holder = (GalraLio.MyGym.View.UI.OverheadUI.Components.BarJuiceCloudView.Holder)typeof(GalraLio.MyGym.Presentation.Facades.PresentationJuiceBarGame)
                .GetField("juiceCloudView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(juiceBar);
            var prefab = Resources.Load<GameObject>("Player/BarJuiceCloudView");
            holder.prefab = prefab.GetComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.BarJuiceCloudView>();
            if (holder.prefab != null) return;
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<UnityEngine.UI.Button>();
            prefab.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon>();
            ViewItems.Make(prefab, typeof(GalraLio.MyGym.View.UI.OverheadUI.Components.BarJuiceCloudView));
            var item = prefab.transform.Find("item").gameObject;
            item.AddComponent<UnityEngine.UI.Image>();
            item.AddComponent<GalraLio.MyGym.View.Actions.LeanTweenTransform>().tweens = new[]
            {
                new GalraLio.MyGym.View.Actions.LeanTweenTransform.Tween { onComplete = new UnityEngine.Events.UnityEvent() },
                new GalraLio.MyGym.View.Actions.LeanTweenTransform.Tween { onComplete = new UnityEngine.Events.UnityEvent() },
            };
            item.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.BarJuiceCloudViewItem>();
            holder.prefab = prefab.AddComponent<GalraLio.MyGym.View.UI.OverheadUI.Components.BarJuiceCloudView>();
            Link(new[] { prefab });
        }

        /// <summary>
        /// The sportsman training window's exercise cards, which it lists in its field (three, as
        /// many as the sport equipment's exercises in the table), each with the named parts it
        /// fills and its train button.
        /// </summary>
        private static void SportsmanTrainingParts(SportsmanTrainingView view)
        {
            view.exerciceViews = Enumerable.Range(0, 3).Select(i =>
            {
                var card = Child(view, "exercise" + i);
                ViewItems.Make(card, typeof(SportsmanTrainingExerciceView));
                var exercise = card.AddComponent<SportsmanTrainingExerciceView>();
                exercise.trainButton = Child(card.transform, "trainButton").AddComponent<UnityEngine.UI.Button>();
                return exercise;
            }).ToArray();
        }

        /// <summary>The tooltip's own canvas (which gives it the GUI camera) and its fade group.</summary>
        private static void TooltipParts(TooltipView view)
        {
            view.gameObject.AddComponent<Canvas>();
            view.gameObject.AddComponent<CanvasGroup>();
        }

        /// <summary>The reward effects' header, copied for each currency: its fade group, icon and value text.</summary>
        private static void UiFxParts(UiFx fx)
        {
            var header = fx.transform.Find("header");
            header.gameObject.AddComponent<CanvasGroup>();
            Child(header, "Icon").AddComponent<UnityEngine.UI.Image>();
            Child(header, "Value").AddComponent<UnityEngine.UI.Text>();
        }

        private static GameObject Make(Node node, Transform parent)
        {
            var go = new GameObject(node.Name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = node.Position;
            foreach (var component in node.Components)
            {
                if (component == typeof(Transform)) continue;
                // The game's generic UI views find their named items through the UIGenericView
                // that the scene puts beside them, before they wake.
                if (ViewItems.IsGenericView(component)) ViewItems.Make(go, component);
                if (PresenterButtons.TryGetValue(component, out var buttons)) Buttons(go, buttons);
                if (component == typeof(GalraLio.MyGym.View.UI.BuyWithResourcesView)) BuyHeaders(go);
                go.AddComponent(component);
                // A scene's one camera is its main camera.
                if (component == typeof(Camera)) go.tag = "MainCamera";
                if (node.Name == SportLaneQuestBoard) go.tag = SportLaneQuestBoard;
            }
            foreach (var child in node.Children) Make(child, go.transform);
            if (!node.Active) go.SetActive(false);
            return go;
        }

        /// <summary>
        /// The references a scene file keeps between its objects: a serialized field of a
        /// component type that is empty gets the scene's object of that type, else (as the
        /// scene's own child objects, whose art is not here) a blank child object holding a new
        /// component of that type, its own (another field does not take it); an empty game-object
        /// field gets a blank child object; an empty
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
                        if (IsSerializableData(field.FieldType))
                        {
                            // A [Serializable] class or struct, and what it holds, as Unity's loading gives them.
                            var data = field.GetValue(component) ?? Activator.CreateInstance(field.FieldType, true);
                            FillEmptyFields.Invoke(null, new[] { data, 1 });
                            field.SetValue(component, data);
                            continue;
                        }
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
                            // The object named for the field where the component's view has one (an item it names).
                            var child = component.transform.Find(field.Name)?.gameObject ?? Child(component, field.Name);
                            if (ViewItems.IsGenericView(field.FieldType)) ViewItems.Make(child, field.FieldType);
                            match = typeof(Transform).IsAssignableFrom(field.FieldType) && field.FieldType.IsInstanceOfType(child.transform)
                                ? child.transform
                                : child.AddComponent(field.FieldType);
                            pending.Enqueue(new KeyValuePair<Component, int>(match, depth + 1));
                        }
                        if (match != null) field.SetValue(component, match);
                    }
                }
            }
        }

        private static readonly MethodInfo FillEmptyFields = typeof(ScriptableObject).GetMethod("FillEmptyFields", BindingFlags.Static | BindingFlags.NonPublic);

        private static bool IsSerializableData(Type type)
        {
            return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && !typeof(System.Collections.IEnumerable).IsAssignableFrom(type) && !type.IsPrimitive && !type.IsEnum && !type.IsAbstract
                && (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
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

        /// <summary>
        /// The buttons of views that a presenter binds by name (genericView.SetButtonCallback)
        /// where the view's own code does not name them: the sportsmen window's capacity and sell
        /// buttons (PresentationSportsmen), the resources buy window's buy button
        /// (PresentationBuyHelper).
        /// </summary>
        private static readonly Dictionary<Type, string[]> PresenterButtons = new Dictionary<Type, string[]>
        {
            { typeof(GalraLio.MyGym.View.UI.SportsmenView), new[] { "btnIncCapacity", "btnSell" } },
            { typeof(GalraLio.MyGym.View.UI.BuyWithResourcesView), new[] { "btnBuy" } },
        };

        private static void Buttons(GameObject view, string[] names)
        {
            foreach (var name in names)
            {
                var item = view.transform.Find(name)?.gameObject;
                if (item == null)
                {
                    item = Child(view.transform, name);
                    item.AddComponent<GalraLio.MyGym.View.UI.Base.UIGenericViewItem>();
                }
                if (item.GetComponent<UnityEngine.UI.Button>() == null) item.AddComponent<UnityEngine.UI.Button>();
            }
        }

        /// <summary>
        /// The resources buy window's headers (BuyWithResourcesView.IsolateHeader), sub-views with
        /// the texts their presenters set: the storage's, the gym's and the sportsmen limit's.
        /// </summary>
        private static void BuyHeaders(GameObject view)
        {
            var headers = new Dictionary<string, string[]>
            {
                { "expandStorage", new[] { "from", "to", "diff" } },
                { "expandGym", new[] { "newSize", "newStyle" } },
                { "expandSportsmenLimit", new[] { "newSize", "sportsmansDescription" } },
            };
            foreach (var header in headers)
            {
                var sub = Child(view.transform, header.Key);
                sub.AddComponent<GalraLio.MyGym.View.UI.Base.UIGenericView>();
                foreach (var text in header.Value)
                {
                    var item = Child(sub.transform, text);
                    item.AddComponent<GalraLio.MyGym.View.UI.Base.UIGenericViewItem>();
                    item.AddComponent<UnityEngine.UI.Text>();
                }
            }
        }

        /// <summary>A prefab's binding of a view model's property to a UI property, one way.</summary>
        private static void BindOneWay(GameObject go, string viewModelProperty, string uiProperty)
        {
            var binding = go.AddComponent<UnityWeld.Binding.OneWayPropertyBinding>();
            binding.viewModelPropertyName = viewModelProperty;
            binding.uiPropertyName = uiProperty;
        }

        /// <summary>A prefab's binding of a view model's property to a UI property, both ways (the UI's
        /// event hands its changes back).</summary>
        private static void BindBothWays(GameObject go, string viewModelProperty, string uiProperty, string uiEvent)
        {
            var binding = go.AddComponent<UnityWeld.Binding.TwoWayPropertyBinding>();
            binding.viewModelPropertyName = viewModelProperty;
            binding.uiPropertyName = uiProperty;
            binding.uiEventName = uiEvent;
        }

        private static GameObject Child(Component parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
