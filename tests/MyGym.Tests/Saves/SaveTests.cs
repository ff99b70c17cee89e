using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.Core.Saves.Converters;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using GalraLio.MyGym.Logic.Serialization;
using Newtonsoft.Json.Linq;
using Xunit;
using Serialization = GalraLio.MyGym.Data.Serialization;

namespace MyGym.Tests.Saves
{
    public class SaveTests
    {
        private sealed class BytesReader : ISaveIoReader
        {
            private readonly byte[] bytes;
            public BytesReader(byte[] bytes) { this.bytes = bytes; }
            public Task<byte[]> Read(string key = null) => Task.FromResult(bytes);
        }

        private static SavePipeline Pipeline() => new SavePipeline
        {
            SavePacker = new SavePacker(),
            SaveParser = new SaveParser(),
            SaveConverter = new SaveConverter(),
        };

        private static SaveModel Model(DateTime saved, int experience)
        {
            var profile = new ProfileSaveModel { data = new PlayerProfileData { experience = experience, level = 3, coins = 1234 } };
            return new SaveModel(new SerializationHeader(saved), new List<IComponentSave> { profile });
        }

        private static JObject Json(SaveModel model) => new SaveParser().ToJson(model);

        [Fact]
        public async Task PackedSaveUnpacksToTheSameModel()
        {
            var saved = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            byte[] packed = new SavePacker().Pack(Json(Model(saved, 42)));

            var result = await Pipeline().GetSaveModelAsync(new BytesReader(packed));

            Assert.False(result.HasErrors);
            Assert.Equal(saved, result.SaveModel.Header.SaveTimestamp);
            Assert.Equal(Serialization.CurrentVersion, result.SaveModel.Header.Version);
            var profile = Assert.Single(result.SaveModel.Components.OfType<ProfileSaveModel>());
            Assert.Equal(42, profile.data.experience);
            Assert.Equal(1234, profile.data.coins);

            // Damaged bytes are reported as corrupted, no bytes as empty.
            Assert.True((await Pipeline().GetSaveModelAsync(new BytesReader(packed.Take(packed.Length - 7).ToArray()))).HasErrors);
            var empty = await Pipeline().GetSaveModelAsync(new BytesReader(new byte[0]));
            Assert.True(empty.IsEmpty);
            Assert.False(empty.HasErrors);
        }

        [Fact]
        public void ConflictSolverPrefersTheNewerSaveWithMoreProgress()
        {
            var solver = new AutoConflictSolver { DebugSettings = new DebugSettings() };
            var older = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var newer = older.AddHours(1);

            var remote = new RemoteSaveData(Model(newer, 50));
            var result = solver.Solve(new LocalSaveData(Model(older, 50)), remote);
            Assert.Equal(ConflictSolveStatus.Solved, result.Status);
            Assert.Same(remote, result.Result);

            var local = new LocalSaveData(Model(newer, 60));
            Assert.Same(local, solver.Solve(local, new RemoteSaveData(Model(older, 50))).Result);

            // Newer but with less progress: the player has to choose.
            Assert.Equal(ConflictSolveStatus.NotSolved,
                solver.Solve(new LocalSaveData(Model(newer, 10)), new RemoteSaveData(Model(older, 50))).Status);

            // One side missing: the other wins.
            var onlyLocal = new LocalSaveData(Model(older, 1));
            Assert.Same(onlyLocal, solver.Solve(onlyLocal, new RemoteSaveData(SaveParsingResult.Empty)).Result);
        }

        /// <summary>The server's social link requests, each noted by name and answered as done a moment later.</summary>
        public class LinkServer : System.Reflection.DispatchProxy
        {
            public readonly List<string> Calls = new List<string>();
            /// <summary>When set, the answer waits for it.</summary>
            public Task Answer;

            protected override object Invoke(System.Reflection.MethodInfo method, object[] args)
            {
                lock (Calls) Calls.Add(method.Name);
                return (Answer ?? Task.Delay(20)).ContinueWith(_ => new ApiResponse<GenericResponseStatus> { GenericStatus = GenericNetworkStatus.OK, Status = GenericResponseStatus.Ok });
            }
        }

        private static (ManualSocialConflictSolver, LinkServer) SocialSolver(ChangeSaveBehaviour behaviour, bool firstSession)
        {
            var server = System.Reflection.DispatchProxy.Create<IServerApi, LinkServer>();
            var solver = new ManualSocialConflictSolver
            {
                SavePipeline = Pipeline(), ServerApi = server, ChangeSaveBehaviour = behaviour, SaveHolder = new SaveHolder(),
                Session = new Session(), RestoreMyGym = new RestoreMyGym(), Game = new Game { IsFirstSession = firstSession },
            };
            return (solver, (LinkServer)(object)server);
        }

        /// <summary>The save of the profile linked to the account, as the server sends it.</summary>
        private static string CloudSave() => Convert.ToBase64String(new SavePacker().Pack(Json(Model(DateTime.UtcNow, 50))));

        [Fact]
        public void SocialConflictSolverTurnsSavingOffBeforeTheCallerGoesOnWithTheCloudSave()
        {
            // The cloud save of the account's profile is taken (on a first session without asking)
            // and the restore succeeds: saving is off before the waiting caller goes on, so nothing
            // it saves can overwrite the cloud save during the reload.
            var behaviour = new ChangeSaveBehaviour();
            bool savingOff = false;
            behaviour.AddListener((b, context) => savingOff = b == SaveBehaviour.SaveDisabled);
            var (solver, server) = SocialSolver(behaviour, firstSession: true);
            bool? savingOffWhenDone = null;
            // Off the test's context, the caller goes on as soon as the solver sets its result.
            var done = Task.Run(() => solver.SolveSocialConflict(SocialNetworkType.Facebook, CloudSave(), "fb-1")
                .ContinueWith(t => savingOffWhenDone = savingOff, TaskContinuationOptions.ExecuteSynchronously));
            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { nameof(IServerApi.RestoreAccountFromSocialNetworkAsync) }, server.Calls);
            Assert.True(savingOffWhenDone);
        }

        [Fact]
        public async Task SocialConflictSolverKeepsTheDeviceWhenTheLinkedProfileHasNoSave()
        {
            // The account is linked to a profile that never saved: with no cloud progress to
            // choose, the device's is kept and the account is linked to this profile.
            var (solver, server) = SocialSolver(new ChangeSaveBehaviour(), firstSession: false);
            Assert.True(await solver.SolveSocialConflict(SocialNetworkType.Facebook, "", "fb-1"));
            Assert.Equal(new[] { nameof(IServerApi.RelinkSocialNetworkAsync) }, server.Calls);
        }

        [Fact]
        public async Task SocialConflictSolverWaitsForTheRestoreAtEachConflict()
        {
            // Two accounts linked to other profiles, one after the other, for the game's one
            // solver: each conflict waits for its own restore request.
            var (solver, server) = SocialSolver(new ChangeSaveBehaviour(), firstSession: true);
            foreach (var network in new[] { SocialNetworkType.GooglePlay, SocialNetworkType.Facebook })
            {
                var answer = new TaskCompletionSource<bool>();
                server.Answer = answer.Task;
                var solved = solver.SolveSocialConflict(network, CloudSave(), "id-1");
                Assert.False(solved.IsCompleted);
                answer.SetResult(true);
                Assert.True(await solved);
            }
            Assert.Equal(2, server.Calls.Count);
        }

        [Fact]
        public async Task SaveFromANewerBuildIsFlaggedAndLosesItsContent()
        {
            var json = Json(Model(DateTime.UtcNow, 42));
            json["header"]["serializationVersion"] = Serialization.CurrentVersion + 1;

            var result = await Pipeline().GetSaveModelAsync(new BytesReader(new SavePacker().Pack(json)));

            Assert.False(result.HasErrors);
            Assert.True(result.SaveModel.CameFromNewBuild);
            Assert.True(new RemoteSaveData(result).SaveCameFromNewerBuild);
            Assert.Empty(result.SaveModel.Components);
        }

        [Fact]
        public void OldSaveMigratesToTheCurrentFormat()
        {
            var old = JObject.Parse(@"{
                ""header"": { ""saveDate"": ""2017-05-01T00:00:00Z"", ""serializationVersion"": 17 },
                ""PlayerProfile"": { ""data"": { ""coins"": 300, ""fitBucks"": 12, ""level"": 2, ""experience"": 5 } }
            }");

            var json = new SaveConverter().ConvertTo(18, old);

            Assert.Equal(18, (int)json["header"]["serializationVersion"]);
            var accounts = (JArray)json["Wallet"]["accounts"];
            Assert.Equal(300, (int)accounts.Single(a => (string)a["currency"] == "Coins")["amount"]);
            Assert.Equal(12, (int)accounts.Single(a => (string)a["currency"] == "FitBucks")["amount"]);
        }
    }
}
