using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GalraLio.MyGym.Core.Legal.Views;
using GalraLio.MyGym.Logic.Tutorial;
using HeadlessPlayer;
using UnityEngine.Headless;
using Xunit;
using Object = UnityEngine.Object;

// The game, the engine stand-in and the data tables are one per process: the tests run in turn.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// The game started once, in this process, as the README's start does (the Player stand-in's
    /// loader scene, the server stand-in), run until LaunchGameCommand switched to the game state
    /// and, the terms of use and the consent accepted, the game scene's start went on.
    /// The tests of the "Game" collection play it in turn: they take the game's services from the
    /// running contexts, dispatch the signals the UI dispatches and run frames.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        /// <summary>The test's folder: the game's data and cache folders and its remote config.</summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "mygym-game-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The remote config the game fetches at its start: the Xmas event's gifts are unpacked a
        /// week longer than the local default says.
        /// </summary>
        public const string RemoteConfig = "{ \"Xmas_Timeline\": { \"startOfEvent\": \"2026-12-01T00:00:00Z\", \"softEndOfEvent\": \"2027-01-07T00:00:00Z\", \"hardEndOfEvent\": \"2027-01-21T00:00:00Z\" } }";

        public string DataPath => Path.Combine(folder, "data");
        private readonly Process server;
        private readonly StringWriter log = new StringWriter();

        /// <summary>What the game has printed so far (the Player's console).</summary>
        public string Output
        {
            get { lock (log) return log.ToString(); }
        }

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("MYGYM_PERSISTENT_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("MYGYM_CACHE_PATH", Path.Combine(folder, "cache"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "remote-config.json"), RemoteConfig);
            Environment.SetEnvironmentVariable("MYGYM_REMOTE_CONFIG_PATH", Path.Combine(folder, "remote-config.json"));
            var console = TextWriter.Synchronized(log);
            Console.SetOut(console);
            Console.SetError(console);
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "MyGym.sln"))) root = root.Parent;
            Environment.SetEnvironmentVariable("MYGYM_SERVER_DLL", Path.Combine(root.FullName, "stubs", "Server", "bin", "Debug", "net10.0", "Server.dll"));
            server = Program.StartServer();
            Program.Load();
            // The game's Game object logs its state as it switches (as a crash-report key).
            for (int i = 0; i < 3000 && !Output.Contains("GlobalState = Game"); i++) Program.RunFrames(1);
            Assert.True(Output.Contains("GlobalState = Game"), Output);
            Settle();
        }

        /// <summary>
        /// Plays the game scene's start to its end, as a player does: the terms of use and the
        /// consent are accepted when they are asked (CheckLegalIssuesCommand), the sequence goes on
        /// until the splash is removed, and the tutorials that start are followed to their end
        /// (their last step, set up in the tutorial's prefab, completes them), which lets the
        /// saves go on again. The start chain test fails when the start asks for nothing.
        /// </summary>
        public void Settle()
        {
            for (int i = 0; i < 900 && Object.FindObjectOfType<GalraLio.MyGym.View.UI.SplashScreenView>() != null; i++)
            {
                Program.RunFrames(1);
                if (Object.FindObjectOfType<TermsOfUseWindowViewModel>() == null && Object.FindObjectOfType<ConsentWindowViewModel>() == null) continue;
                // A window is read before it is tapped.
                Program.RunFrames(15);
                if (Object.FindObjectOfType<TermsOfUseWindowViewModel>() != null) Program.Dispatch("TermsOfUseWindowViewModel.OnAccepted", new List<string>());
                else if (Object.FindObjectOfType<ConsentWindowViewModel>() != null) Program.Dispatch("ConsentWindowViewModel.OnAcceptChosen", new List<string>());
            }
            Program.RunFrames(30);
            FinishTutorials();
            Program.RunFrames(30);
        }

        /// <summary>The tutorials that run (a test's play may start one) followed to their end.</summary>
        public void FinishTutorials()
        {
            var tutorial = (LogicTutorial)Program.Resolve(typeof(LogicTutorial));
            for (int i = 0; i < 20 && tutorial.IsAnyTutorialRunning; i++)
            {
                tutorial.CompleteCurrentTutorial();
                Program.RunFrames(5);
            }
        }

        /// <summary>
        /// A locked room (its level reached, its price in hand) unlocked as the player does it,
        /// through the icons over it: the expand icon's tap shows the unlock window, whose button
        /// pays and starts the unlock's timer; the timer icon's tap shows the window again, waiting
        /// (with its skip); the time run out, the complete icon's tap ends the unlock.
        /// </summary>
        public void UnlockThroughItsIcons(GalraLio.MyGym.Data.Room.RoomType type)
        {
            var room = Get<GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager>().Get(type);
            var view = (UnityEngine.Component)Get<GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager>().GetView(type);
            FinishTutorials();
            Program.RunFrames(2);
            TapIconOver<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>(view);
            Object.FindObjectOfType<GalraLio.MyGym.View.UI.UnlockWindow.UnlockWindowViewModel>().OnUnlockClick();
            Program.RunFrames(2);
            Assert.NotNull(room.Skippable);
            Dispatch("WindowHideRequest");
            Program.RunFrames(2);

            TapIconOver<GalraLio.MyGym.View.UI.HUD.TimerIcon>(view);
            Assert.True(Object.FindObjectOfType<GalraLio.MyGym.View.UI.UnlockWindow.UnlockWindowViewModel>().IsInWaitingMode);
            Dispatch("WindowHideRequest");
            Program.RunFrames((int)(room.TimeLeft * 30f) + 60);
            TapIconOver<GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon>(view);
            Assert.Equal(1, room.ExpandLevel);
        }

        /// <summary>A tap on the icon of that class shown over the object.</summary>
        private static void TapIconOver<T>(UnityEngine.Component owner) where T : UnityEngine.Component
        {
            Object.FindObjectsOfType<T>().Single(i => i.GetComponent<GalraLio.MyGym.View.UI.OverheadUI.OverheadUIIcon>().Owner == owner)
                .GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Program.RunFrames(2);
        }

        /// <summary>The instance that the running contexts bind to T (the game scene's first).</summary>
        public T Get<T>()
        {
            var found = Program.Resolve(typeof(T));
            Assert.True(found != null, "no running context binds " + typeof(T).Name);
            return (T)found;
        }

        public void Frames(int count)
        {
            Program.RunFrames(count);
        }

        /// <summary>A player's tap: the signal by name with its values as text, as the Player reads a line.</summary>
        public void Dispatch(string signal, params string[] values)
        {
            Program.Dispatch(signal, values.ToList());
        }

        public void Dispose()
        {
            Engine.Pause(true);
            Engine.Quit();
            if (server != null && !server.HasExited) server.Kill();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
