using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Converters;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using Newtonsoft.Json;
using UnityEngine.Headless;
using Xunit;

namespace MyGym.Tests.Network
{
    [Collection("Engine")]
    public class ServerTests : IDisposable
    {
        private readonly Process server;
        private readonly string url;
        /// <summary>The settings asset is loaded once per process: its hosts go back to the game's after each test.</summary>
        private readonly NetworkSettings settings = new NetworkSettings();
        private readonly List<string> gameHosts;

        public ServerTests()
        {
            settings.Prepare();
            gameHosts = settings.Data.hosts;
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "MyGym.sln")))
                dir = dir.Parent;
            var dll = Path.Combine(dir.FullName, "stubs", "Server", "bin", "Debug", "net10.0", "Server.dll");
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port 0")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            url = server.StandardOutput.ReadLine()?.Trim();
            Assert.StartsWith("http", url);
            server.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        }

        public void Dispose()
        {
            settings.Data.hosts = gameHosts;
            if (!server.HasExited)
                server.Kill();
            server.Dispose();
        }

        /// <summary>The network pieces joined as GlobalContext binds them.</summary>
        private static ServerApi Api(string host)
        {
            var settings = new NetworkSettings();
            settings.Prepare();
            settings.Data.hosts = new List<string> { host };
            var game = new Game();
            var saved = new LocallySavedData { Game = game };
            saved.InitWithClientId("test-" + Guid.NewGuid().ToString("N"));
            var session = new Session { LocallySavedData = saved };
            var core = new XNetworkCore
            {
                NetworkStatusChanged = new NetworkStatusChanged(),
                NetworkSettings = settings,
                JsonSerializerSettings = new JsonSerializerSettings(),
                Session = session,
                Game = game,
                LocallySavedData = saved,
            };
            session.NetworkCore = core;
            var api = new ServerApi { NetworkCore = core, Session = session, LocallySavedData = saved, NetworkSettings = settings };
            session.Controller = api;
            return api;
        }

        /// <summary>Answers arrive on the engine's main thread: run frames until the task ends.</summary>
        private static T Run<T>(Func<Task<T>> start)
        {
            var previous = SynchronizationContext.Current;
            try
            {
                Engine.Frame(0f);
                var task = start();
                var clock = Stopwatch.StartNew();
                while (!task.IsCompleted)
                {
                    Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "request did not finish");
                    Thread.Sleep(5);
                    Engine.Frame(0.005f);
                }
                return task.GetAwaiter().GetResult();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void FailedRequestsMapToTheirStatus()
        {
            // Nothing listens on port 1.
            var offline = Api("http://127.0.0.1:1");
            var failed = Run(() => offline.GetProfileAsync());
            Assert.Equal(GenericNetworkStatus.ConnectionFailed, failed.GenericStatus);
            Assert.False(failed.IsOk);
            Assert.Equal(GenericNetworkStatus.ConnectionFailed, offline.NetworkCore.CurrentStatus);

            // A server without the boot file tells a client too old to be served.
            var outdated = Api(url);
            outdated.NetworkSettings.Data.BootRequestUri = "/data/no-such-boot.json";
            Assert.Equal(GenericNetworkStatus.OutdatedVersion, Run(() => outdated.GetProfileAsync()).GenericStatus);
        }

        [Fact]
        public void ProfileOfAPlayerWithoutSaveIsNotFound()
        {
            // The server answers 404 for a player it has no save of.
            var online = Api(url);
            var missing = Run(() => online.GetProfileAsync());
            Assert.Equal(GenericNetworkStatus.OK, missing.GenericStatus);
            Assert.False(missing.IsOk);
            Assert.Null(Run(() => new ServerSaveIoWorker { ServerApi = online }.Read()));
            Assert.Equal(GetProfileDataStatus.NotFound, missing.Status);
        }

        [Fact]
        public void ProfileSaveRoundTripsThroughTheServer()
        {
            var api = Api(url);
            Assert.Equal(LoginStatus.OK, Run(() => api.Session.Login()));

            var saved = new DateTime(2026, 2, 3, 4, 5, 6, DateTimeKind.Utc);
            var model = new SaveModel(new SerializationHeader(saved), new List<IComponentSave>
            {
                new ProfileSaveModel { data = new PlayerProfileData { experience = 77, coins = 4321 } },
            });
            var worker = new ServerSaveIoWorker { ServerApi = api };
            Assert.True(Run(() => worker.Write(null, new SavePacker().Pack(new SaveParser().ToJson(model)))));

            var pipeline = new SavePipeline { SavePacker = new SavePacker(), SaveParser = new SaveParser(), SaveConverter = new SaveConverter() };
            var back = Run(() => pipeline.GetSaveModelAsync(worker));

            Assert.False(back.HasErrors);
            Assert.Equal(saved, back.SaveModel.Header.SaveTimestamp);
            var profile = Assert.Single(back.SaveModel.Components.OfType<ProfileSaveModel>());
            Assert.Equal(77, profile.data.experience);
            Assert.Equal(4321, profile.data.coins);
        }
    }
}
