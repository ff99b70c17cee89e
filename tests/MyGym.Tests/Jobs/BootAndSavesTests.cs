using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using MyGym.Tests.Start;
using UnityEngine.Headless;
using Xunit;

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// Boot and saves: the application's start chain, the launch from a save, the reload after a
    /// long pause, quitting, the save scheduler, the local and server writes, transactional saves,
    /// the choice of save at start and the account reset.
    /// </summary>
    [Collection("Game")]
    public class BootAndSavesTests
    {
        private readonly GameFixture game;

        public BootAndSavesTests(GameFixture game)
        {
            this.game = game;
            // A tutorial that another test's play started holds the saves until it ends.
            game.FinishTutorials();
        }

        private string SavePath => Path.Combine(game.DataPath, "save.dat");

        private static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void AppStartChainMakesAClientLoadsTheCityAndWritesTheFirstSave()
        {
            var output = game.Output;
            int connected = output.IndexOf("Loading step 'Connected'", StringComparison.Ordinal);
            int scene = output.IndexOf("Loading step 'LoadingScene'", StringComparison.Ordinal);
            int launch = output.IndexOf("Loading step 'Launching'", StringComparison.Ordinal);
            Assert.True(connected >= 0 && scene > connected && launch > scene, output);
            Assert.False(string.IsNullOrEmpty(game.Get<LocallySavedData>().ClientId));
            // The initial save the chain prepared is written once saves are unblocked.
            Assert.True(File.Exists(Path.Combine(game.DataPath, "localdata.dat")));
            Assert.True(File.Exists(SavePath), output);
        }

        [Fact]
        public void LaunchAppliesTheSaveAndSwitchesToTheGame()
        {
            var gameState = game.Get<Game>();
            Assert.True(gameState.HasStarted);
            Assert.True(gameState.IsInMainMode);
            Assert.True(gameState.GameStateGameCount >= 1);
            // The save the launch applied is what the game saves again: a full model.
            Assert.NotEmpty(game.Get<ISaver>().CreateSave().Result.Components);
        }

        [Fact]
        public void SaveRequestsOfAFrameMakeOneSave()
        {
            int saves = 0;
            var ready = game.Get<SaveReady>();
            Action<SaveData, Transaction> counter = (data, transaction) => saves++;
            ready.AddListener(counter);
            try
            {
                var requested = game.Get<SaveRequested>();
                requested.Dispatch(SaveType.OnThisFrame);
                requested.Dispatch(SaveType.OnThisFrame);
                requested.Dispatch(SaveType.OnThisFrame);
                game.Frames(2);
                Assert.Equal(1, saves);
            }
            finally
            {
                ready.RemoveListener(counter);
            }
        }

        [Fact]
        public void BlockedSavesWriteNothingUntilEachBlockIsLifted()
        {
            int saves = 0;
            var ready = game.Get<SaveReady>();
            Action<SaveData, Transaction> counter = (data, transaction) => saves++;
            var behaviour = game.Get<ChangeSaveBehaviour>();
            var requested = game.Get<SaveRequested>();
            // A save the game asked for before (a server's answer may come at any time) is written first.
            game.Frames(1);
            ready.AddListener(counter);
            try
            {
                behaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.TrainerSequence);
                behaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.TrainerSequence);
                requested.Dispatch(SaveType.Immediate);
                // A transaction waiting on a blocked save is let through, with nothing written.
                var transaction = new Transaction();
                game.Get<TransactionalSaveRequested>().Dispatch(transaction);
                Assert.True(transaction.Wait().IsCompleted && transaction.IsSuccessful);

                // Blocked twice by one context: one lift leaves it blocked.
                behaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.TrainerSequence);
                requested.Dispatch(SaveType.OnThisFrame);
                game.Frames(2);
                Assert.Equal(0, saves);

                behaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.TrainerSequence);
                requested.Dispatch(SaveType.Immediate);
                Assert.Equal(1, saves);
            }
            finally
            {
                ready.RemoveListener(counter);
            }
        }

        [Fact]
        public void SaveIsWrittenLocallyAndPostedToTheServer()
        {
            var before = File.GetLastWriteTimeUtc(SavePath);
            int posts = Count(game.Output, "Post /api/profile/");
            game.Frames(2);

            game.Get<SaveRequested>().Dispatch(SaveType.Immediate);
            game.Frames(15);

            Assert.True(File.GetLastWriteTimeUtc(SavePath) > before);
            Assert.True(Count(game.Output, "Post /api/profile/") > posts, game.Output);
            // The file is the packed save, which the pipeline reads back into its components.
            var read = game.Get<SavePipeline>().GetSaveModelAsync(new LocalSaveWorker()).Result;
            Assert.False(read.HasErrors);
            Assert.NotEmpty(read.SaveModel.Components);
        }

        [Fact]
        public void InAppPurchaseIsConfirmedOnceTheSaveIsWritten()
        {
            var item = game.Get<ShoppingProvider>().DefaultShop.GetItems<InAppItem>().First();
            var before = File.GetLastWriteTimeUtc(SavePath);
            game.Frames(2);

            var purchase = game.Get<IPlayerProfileManager>().PurchaseInAppTransactionAsync(item);
            for (int i = 0; i < 30 && !purchase.IsCompleted; i++) game.Frames(1);
            Assert.True(purchase.IsCompleted);

            Assert.True(purchase.Result);
            Assert.True(File.GetLastWriteTimeUtc(SavePath) > before);
        }

        [Fact]
        public void InAppPurchaseIsTakenBackWhenTheSaveCannotBeWritten()
        {
            var item = game.Get<ShoppingProvider>().DefaultShop.GetItems<InAppItem>().First();
            var wallet = game.Get<GalraLio.MyGym.Logic.Player.Wallet.IWallet>();
            foreach (var currency in item.Currencies) wallet.Add(currency);
            var before = item.Currencies.Select(c => wallet.GetAmountOf(c.Type)).ToList();
            // The local write goes through a temporary file beside the save: a folder there fails it.
            game.Frames(1);
            var blocker = Directory.CreateDirectory(SavePath + ".tmp");
            try
            {
                var purchase = game.Get<IPlayerProfileManager>().PurchaseInAppTransactionAsync(item);
                for (int i = 0; i < 30 && !purchase.IsCompleted; i++) game.Frames(1);
                Assert.True(purchase.IsCompleted);
                Assert.False(purchase.Result);
                Assert.Equal(before.Select((amount, i) => amount - item.Currencies[i].Amount), item.Currencies.Select(c => wallet.GetAmountOf(c.Type)));
            }
            finally
            {
                blocker.Delete(true);
            }
        }

        [Fact]
        public void StartupChoosesBetweenTheGamesLocalAndServerSaves()
        {
            game.Get<SaveRequested>().Dispatch(SaveType.Immediate);
            game.Frames(15);
            var pipeline = game.Get<SavePipeline>();
            var local = new LocalSaveData(pipeline.GetSaveModelAsync(new LocalSaveWorker()).Result);
            var solver = game.Get<IAutoConflictSolver>();

            // No copy on the server: the local save is taken, and with neither the start is a new game.
            var empty = new RemoteSaveData(SaveParsingResult.Empty);
            Assert.Same(local, solver.Solve(local, empty).Result);
            Assert.Equal(ConflictSolveStatus.BothEmpty, solver.Solve(new LocalSaveData(SaveParsingResult.Empty), empty).Status);
            // A copy of the same progress: the newer (here the local one, on a tie) wins.
            var remote = new RemoteSaveData(pipeline.GetSaveModelAsync(new LocalSaveWorker()).Result);
            Assert.Same(local, solver.Solve(local, remote).Result);
        }
        [Fact]
        public void LongPauseReloadsTheGameFromItsSave()
        {
            game.Frames(1);
            int reloads = 0;
            int started = Count(game.Output, "GlobalState = Game");
            int loaded = Count(game.Output, "adding to loaded news");
            var reload = game.Get<ReloadGameCompletely>();
            Action counter = () => reloads++;
            reload.AddListener(counter);
            try
            {
                // A pause within the balance's limit (1 h) goes on with the same game.
                Engine.Pause(true);
                Engine.PassTime(600);
                Engine.Pause(false);
                game.Frames(1);
                Assert.Equal(0, reloads);

                Engine.Pause(true);
                Engine.PassTime(3601);
                Engine.Pause(false);
                Assert.Equal(1, reloads);
            }
            finally
            {
                reload.RemoveListener(counter);
            }
            // The scene is loaded again from the save written at the pause, and the game restarts.
            for (int i = 0; i < 600 && Count(game.Output, "GlobalState = Game") == started; i++) game.Frames(1);
            game.Settle();
            Assert.True(Count(game.Output, "GlobalState = Game") > started, game.Output);
            Assert.True(Count(game.Output, "adding to loaded news") > loaded, game.Output);
            Assert.True(game.Get<Game>().HasStarted);
        }

        [Fact]
        public void ReloadLaunchesTheSaveThePlayerChooses()
        {
            // A full reload reads the device's and the server's saves again; when
            // one has more experience and the other is newer, the conflict window asks which to
            // keep, and the game is launched from the one chosen, not before.
            var model = game.Get<Game>();
            var behaviour = game.Get<ChangeSaveBehaviour>();
            // The running game's own saves are held, so none replaces the two put in place.
            behaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.Reloading);
            var conflict = UnityEngine.Object.FindObjectOfType<OverlayUi>().saveConflict;
            try
            {
                game.Frames(30);
                int experience = game.Get<ISaver>().CreateSave().Result.Meta().Exp;
                Assert.True(new LocalSaveWorker().Write(null, Packed(DateTime.UtcNow.AddHours(-1), experience + 10)).Result);
                var online = new ServerSaveIoWorker { ServerApi = game.Get<IServerApi>() };
                var pushed = online.Write(game.Get<LocallySavedData>().ClientId, Packed(DateTime.UtcNow, experience + 3));
                for (int i = 0; i < 600 && !pushed.IsCompleted; i++) game.Frames(1);
                Assert.True(pushed.Result);

                int loads = model.GameStateGameCount;
                game.Get<ReloadGameCompletely>().Dispatch();
                var useCloud = conflict.genericView.GetComponent<UnityEngine.UI.Button>("btnUseCloud");
                // The conflict window holds its buttons back for a moment when it shows: a tap
                // then chooses nothing.
                for (int i = 0; i < 600 && useCloud.interactable; i++) game.Frames(1);
                useCloud.OnPointerClick(null);
                Assert.True(conflict.gameObject.activeSelf, "a save was chosen in the window's rest");
                for (int i = 0; i < 600 && !useCloud.interactable; i++) game.Frames(1);
                Assert.True(useCloud.interactable, "no save conflict shown");
                // While the window waits, the game scene loads but no save is launched.
                for (int i = 0; i < 300 && model.GameStateGameCount == loads; i++) game.Frames(1);
                Assert.Equal(loads, model.GameStateGameCount);

                useCloud.OnPointerClick(null);
                for (int i = 0; i < 600 && model.GameStateGameCount == loads; i++) game.Frames(1);
                Assert.True(model.GameStateGameCount > loads, game.Output);
                game.Settle();
                Assert.Equal(experience + 3, game.Get<ISaver>().CreateSave().Result.Meta().Exp);
            }
            finally
            {
                behaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.Reloading);
            }
        }

        [Fact]
        public void LaunchFromASaveWhoseSeatedJuicerEndedItsExerciseWhileTheGameWasClosed()
        {
            // A juicer sat on a juice bar stool at the last quit, on its drink's
            // end, which ran out while the game was closed; the next start ends it at the load,
            // launches the game, and the juicer leaves.
            var model = game.Get<Game>();
            var behaviour = game.Get<ChangeSaveBehaviour>();
            behaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.Reloading);
            int id;
            try
            {
                game.Frames(30);
                id = ((IPersonManager)game.Get<ILogicPersonManager>()).CreateJuicer(RoomType.JuiceBar, Person.EntranceMode.NoMove).id;
                var stool = game.Get<IEquipmentManager>().Equipments.Values.First(e => e.roomName == RoomType.JuiceBar);
                var save = Packed(DateTime.UtcNow.AddSeconds(-40), components =>
                {
                    var juicer = components.OfType<CharactersSaveModel>().Single().PersonsData.Single(p => p.id == id);
                    juicer.state = PersonState.Workout;
                    juicer.workoutEquipmentId = stool.id;
                    juicer.workoutExercise = stool.estateType.exercises.Last();
                    juicer.exerciseTotalTime = (float)juicer.workoutExercise.duration.TotalSeconds;
                    juicer.exerciseEndTime = DateTime.UtcNow.AddSeconds(-30);
                });
                Assert.True(new LocalSaveWorker().Write(null, save).Result);
                var pushed = new ServerSaveIoWorker { ServerApi = game.Get<IServerApi>() }.Write(game.Get<LocallySavedData>().ClientId, save);
                for (int i = 0; i < 600 && !pushed.IsCompleted; i++) game.Frames(1);
                Assert.True(pushed.Result);

                int loads = model.GameStateGameCount;
                game.Get<ReloadGameCompletely>().Dispatch();
                for (int i = 0; i < 900 && model.GameStateGameCount == loads; i++) game.Frames(1);
                Assert.True(model.GameStateGameCount > loads, game.Output);
            }
            finally
            {
                behaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.Reloading);
            }
            game.Settle();
            var persons = ((IPersonManager)game.Get<ILogicPersonManager>()).persons;
            for (int i = 0; i < 1800 && persons.ContainsKey(id); i++) game.Frames(1);
            Assert.False(persons.ContainsKey(id));
        }

        [Fact]
        public void UnreadableSavesHoldTheStartBehindTheSupportDialog()
        {
            // When neither the device's save nor the server's copy can be read,
            // the start stops at the dialog whose button mails support; no save is launched.
            var model = game.Get<Game>();
            var behaviour = game.Get<ChangeSaveBehaviour>();
            behaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.Reloading);
            var online = new ServerSaveIoWorker { ServerApi = game.Get<IServerApi>() };
            string clientId = game.Get<LocallySavedData>().ClientId;
            game.Frames(30);
            var save = File.ReadAllBytes(SavePath);
            int loads = model.GameStateGameCount;
            try
            {
                var damaged = System.Text.Encoding.UTF8.GetBytes("damaged save");
                File.WriteAllBytes(SavePath, damaged);
                var pushed = online.Write(clientId, damaged);
                for (int i = 0; i < 600 && !pushed.IsCompleted; i++) game.Frames(1);
                Assert.True(pushed.Result);

                int launches = Count(game.Output, "Loading step 'Launching'");
                var dialog = UnityEngine.Object.FindObjectOfType<OverlayUi>().modalConfirmWindow;
                game.Get<ReloadGameCompletely>().Dispatch();
                for (int i = 0; i < 600 && !dialog.isShown; i++) game.Frames(1);
                Assert.True(dialog.isShown, "no support dialog shown");
                game.Frames(300);
                Assert.Equal(launches, Count(game.Output, "Loading step 'Launching'"));
                Assert.Equal(loads, model.GameStateGameCount);

                int mails = Count(game.Output, "Application.OpenURL: mailto:");
                dialog.genericView.GetComponent<UnityEngine.UI.Button>("btnConfirm").onClick.Invoke();
                Assert.Equal(mails + 1, Count(game.Output, "Application.OpenURL: mailto:"));
            }
            finally
            {
                // The saves are mended and the held launch is given the save, as the next start
                // of the app would read it.
                File.WriteAllBytes(SavePath, save);
                var pushed = online.Write(clientId, save);
                for (int i = 0; i < 600 && !pushed.IsCompleted; i++) game.Frames(1);
                behaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.Reloading);
                game.Get<SaveHolder>().SetSave(new LocalSaveData(game.Get<SavePipeline>().GetSaveModelAsync(new LocalSaveWorker()).Result));
                for (int i = 0; i < 600 && model.GameStateGameCount == loads; i++) game.Frames(1);
                game.Settle();
            }
            Assert.True(model.GameStateGameCount > loads, game.Output);
        }

        /// <summary>The running game's save, packed as written, with the date and the profile's experience given.</summary>
        private byte[] Packed(DateTime date, int experience) =>
            Packed(date, components => components.OfType<ProfileSaveModel>().Single().data.experience = experience);

        /// <summary>The running game's save, packed as written, with the date given and its components changed.</summary>
        private byte[] Packed(DateTime date, Action<List<IComponentSave>> change)
        {
            var parser = game.Get<ISaveParser>();
            var components = parser.FromJson(parser.ToJson(game.Get<ISaver>().CreateSave().Result)).Components;
            change(components);
            return game.Get<ISavePacker>().Pack(parser.ToJson(new SaveModel(new SerializationHeader(date), components)));
        }

        [Fact]
        public void QuitSendsItsEventAndClosesTheApp()
        {
            var data = Path.Combine(Path.GetTempPath(), "mygym-quit-" + Guid.NewGuid().ToString("N"));
            try
            {
                var output = StartTests.Play(data, "frames 150", "QuitFromApp false", "frames 30", "NoSuchSignal");
                Assert.Contains("event Quit {IsCriticalError=0}", output);
                // The app closed: the Player read no line after the quit.
                Assert.DoesNotContain("NoSuchSignal", output);
            }
            finally
            {
                if (Directory.Exists(data)) Directory.Delete(data, true);
                if (Directory.Exists(data + ".cache")) Directory.Delete(data + ".cache", true);
            }
        }

        [Fact]
        public void ResetAccountDeletesLocalDataAndTheServerAccountThenQuits()
        {
            var data = Path.Combine(Path.GetTempPath(), "mygym-reset-" + Guid.NewGuid().ToString("N"));
            try
            {
                var output = StartTests.Play(data, "frames 150", "ResetAccount true", "frames 90", "NoSuchSignal");
                Assert.Contains("/api/profile/delete/", output);
                Assert.False(Directory.Exists(data), output);
                Assert.Contains("event Quit {IsCriticalError=0}", output);
                Assert.DoesNotContain("NoSuchSignal", output);
            }
            finally
            {
                if (Directory.Exists(data)) Directory.Delete(data, true);
                if (Directory.Exists(data + ".cache")) Directory.Delete(data + ".cache", true);
            }
        }
    }
}
