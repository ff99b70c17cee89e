using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.Strange.Commands.Technical;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.HUD.Repair;
using GalraLio.MyGym.View.UI.Windows.Friends;
using GalraLio.Utils;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// The network, server and social features, played in the running game
    /// against the server stand-in. Other players are made through the game's own request
    /// classes, as another device would.
    /// </summary>
    [Collection("Game")]
    public class NetworkTests : IDisposable
    {
        private readonly GameFixture game;
        /// <summary>The test runner's context, which the engine's main-thread context replaces while the game runs.</summary>
        private readonly SynchronizationContext runner = SynchronizationContext.Current;

        public NetworkTests(GameFixture game)
        {
            this.game = game;
            // A frame makes the engine's context current, so the game's awaits started by the test
            // come back on the main thread.
            game.Frames(1);
        }

        public void Dispose()
        {
            // The runner's own awaits after the test go back to its context.
            SynchronizationContext.SetSynchronizationContext(runner);
        }

        // ------------------------------------------------------------------ helpers

        /// <summary>Runs frames until the task ends (answers arrive on the main thread).</summary>
        private T Wait<T>(Task<T> task)
        {
            for (int i = 0; i < 600 && !task.IsCompleted; i++) game.Frames(1);
            Assert.True(task.IsCompleted, "the request did not finish");
            return task.GetAwaiter().GetResult();
        }

        private void WaitUntil(Func<bool> done, string what)
        {
            for (int i = 0; i < 600 && !done(); i++) game.Frames(1);
            Assert.True(done(), what);
        }

        /// <summary>Another device: the game's network pieces joined as the application context joins them.</summary>
        private ServerApi Device(NetworkSettings settings, Game model)
        {
            var saved = new LocallySavedData { Game = model };
            saved.InitWithClientId("other-" + Guid.NewGuid().ToString("N"));
            var session = new Session { LocallySavedData = saved };
            var core = new XNetworkCore
            {
                NetworkStatusChanged = new NetworkStatusChanged(),
                NetworkSettings = settings,
                JsonSerializerSettings = game.Get<JsonSerializerSettings>(),
                Session = session,
                Game = model,
                LocallySavedData = saved,
            };
            session.NetworkCore = core;
            var api = new ServerApi { NetworkCore = core, Session = session, LocallySavedData = saved, NetworkSettings = settings };
            session.Controller = api;
            return api;
        }

        /// <summary>Another player, logged in to the game's server.</summary>
        private ServerApi OtherPlayer()
        {
            var settings = new NetworkSettings();
            settings.Prepare();
            settings.Data.hosts = game.Get<NetworkSettings>().Data.hosts.ToList();
            var api = Device(settings, new Game());
            Assert.Equal(LoginStatus.OK, Wait(api.Session.Login()));
            return api;
        }

        /// <summary>A gym's save as the game packs it: a profile with the given coins, the rest as a new gym starts.</summary>
        private byte[] PackedGym(int coins)
        {
            var model = new SaveModel(new SerializationHeader(DateTime.UtcNow), new List<IComponentSave>
            {
                new ProfileSaveModel { data = new PlayerProfileData { coins = coins } },
            });
            return game.Get<ISavePacker>().Pack(game.Get<ISaveParser>().ToJson(model));
        }

        /// <summary>The other player uploads a gym through the online save worker.</summary>
        private void UploadGym(ServerApi other)
        {
            Assert.True(Wait(new ServerSaveIoWorker { ServerApi = other }.Write(null, PackedGym(500))));
        }

        /// <summary>The player's consent to process personal data, as the consent window records it; gives back the former answers.</summary>
        private LegalSaveModel GiveConsent()
        {
            var legal = (IPersistent<LegalSaveModel>)game.Get<IUserLegal>();
            var before = legal.Serialize();
            legal.Deserialize(new LegalSaveModel { TermsOfUseAccepted = true, LastAcceptedTermsOfUseVersion = 1, PersonalDataProcessingConsentGiven = true });
            return before;
        }

        private void RestoreLegal(LegalSaveModel before)
        {
            ((IPersistent<LegalSaveModel>)game.Get<IUserLegal>()).Deserialize(before);
        }

        /// <summary>A view of the game scene (injected by its context as the scene's views are).</summary>
        private T View<T>() where T : Component
        {
            var root = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.Core.Strange.GameModeRoot>();
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(root.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>The Friends window's "connect Facebook" button.</summary>
        private SocialNetwork ConnectFacebook()
        {
            var before = GiveConsent();
            // The connect bonus (FacebookBonusListener) shows its reward through the scene's
            // VisualRewarderView, which the Player's scene does not hold: taken as paid.
            game.Get<IPlayerProfileManager>().wasFBConnected = true;
            try
            {
                var window = View<FriendsWindowViewModel>();
                window.TryConnectFacebook();
                var facebook = game.Get<ISocialManager>().Get<FacebookNetwork>();
                WaitUntil(() => facebook.State == SocialNetworkState.LoggedInAndSynced, "Facebook did not log in and sync: " + facebook.State);
                UnityEngine.Object.Destroy(window.gameObject);
                return facebook;
            }
            finally
            {
                RestoreLegal(before);
            }
        }

        private string ProfileId => game.Get<LocallySavedData>().ProfileId;

        // ------------------------------------------------------------------ tests

        [Fact]
        public void BootGetsTheServersFromTheBootFile()
        {
            // InitNetworkCommand ran BootAsync at the start; the requests go to the server
            // the boot file names.
            var core = game.Get<XNetworkCore>();
            Assert.Equal(GenericNetworkStatus.OK, core.CurrentStatus);
            Assert.NotNull(core.NetBootData);
            Assert.StartsWith(game.Get<NetworkSettings>().Data.hosts[0], core.NetBootData.ServerAddress);
            Assert.Contains("Loading step 'Connected'", game.Output);
        }

        /// <summary>
        /// The game scene's TryToStartNetworkSessionCommand (it follows the legal check in
        /// GameSceneLoaded, whose window has no prefab here), run as its binder runs it when the
        /// sequence has not reached it.
        /// </summary>
        private Messaging StartSession()
        {
            var session = game.Get<Session>();
            var messaging = game.Get<Messaging>();
            if (messaging.Queue == null)
            {
                session.Logout();
                var command = new TryToStartNetworkSessionCommand();
                game.Get<IInjectionBinder>().injector.Inject(command);
                command.Execute();
            }
            WaitUntil(() => session.Status == LoginStatus.OK && messaging.Queue != null, "no session: " + session.Status);
            return messaging;
        }

        [Fact]
        public void OnlineSessionLogsInAndStartsMessagingAndFriends()
        {
            // The session command logs in, then starts the mailbox and the social layer.
            StartSession();
            Assert.Equal(ProfileId, game.Get<Session>().Data.profileId);
            Assert.True(game.Get<ISocialManager>().IsInitialized);
        }

        /// <summary>A command binder that counts the releases of the commands it runs.</summary>
        private class ReleaseCounter : strange.extensions.command.impl.CommandBinder
        {
            public int Releases;

            public override void ReleaseCommand(strange.extensions.command.api.ICommand command)
            {
                Releases++;
                base.ReleaseCommand(command);
            }
        }

        [Fact]
        public void SessionCommandIsReleasedOnceWhileTheLoginKeepsFailing()
        {
            // No server answers the session command's logins: the first failure releases the
            // command, so the start goes on offline, and the retries five seconds apart release it
            // no more.
            const string host = "http://127.0.0.1:9";
            var settings = new NetworkSettings();
            settings.Prepare();
            // The game's settings, with the host, as a copy: the loaded asset is the game's own.
            var data = UnityEngine.Object.Instantiate(settings.Data);
            data.hosts = new List<string> { host };
            typeof(GalraLio.MyGym.Core.Strange.Entities.InspectorSettings<NetworkCoreSettings>).GetProperty("Data").SetValue(settings, data);
            var model = new Game
            {
                SwitchGameState = new SwitchGameState(), ApplicationPausedSignal = new ApplicationPausedSignal(),
                ReloadGym = new ReloadGym(), ReloadGameCompletely = new ReloadGameCompletely(),
            };
            model.Init();
            model.SwitchGameState.Dispatch(GameState.Game);
            var session = Device(settings, model).Session;

            var command = new TryToStartNetworkSessionCommand();
            game.Get<IInjectionBinder>().injector.Inject(command);
            command.Session = session;
            command.Game = model;
            var binder = new ReleaseCounter();
            command.commandBinder = binder;
            int Failures() => game.Output.Split('\n').Count(l => l.StartsWith("Login request result: ConnectionFailed", StringComparison.Ordinal));
            int failures = Failures();
            // Frames on the clock: the attempts are five seconds apart.
            void Run(double seconds, Func<bool> done)
            {
                var clock = System.Diagnostics.Stopwatch.StartNew();
                while (!done() && clock.Elapsed < TimeSpan.FromSeconds(seconds))
                {
                    game.Frames(1);
                    Thread.Sleep(50);
                }
            }
            command.Execute();
            try
            {
                Run(15, () => Failures() == failures + 2);
                Assert.Equal(failures + 2, Failures());
                game.Frames(2);
                Assert.Equal(1, binder.Releases);
            }
            finally
            {
                // The loop ends at its check after the wait.
                model.Mode = GameMode.DemoLevel;
                Run(5.5, () => false);
            }
        }

        [Fact]
        public void SessionLogsInAgainOnlyWhenItHasNoLogin()
        {
            // A request that needs a login reuses the session's; after a logout
            // (a reload or another profile) the next one logs in anew, to the same profile.
            var session = game.Get<Session>();
            Assert.Equal(LoginStatus.OK, Wait(session.RefreshLogin()));
            int logins = Logins();
            Assert.Equal(LoginStatus.OK, Wait(session.RefreshLogin()));
            Assert.Equal(logins, Logins());

            session.Logout();
            Assert.Equal(LoginStatus.OK, Wait(session.RefreshLogin()));
            Assert.Equal(logins + 1, Logins());
            Assert.Equal(ProfileId, session.Data.profileId);
        }

        /// <summary>The login requests of this game's client so far.</summary>
        private int Logins()
        {
            var request = "Post /api/login/" + game.Get<LocallySavedData>().ClientId;
            return game.Output.Split('\n').Count(line => line.EndsWith(request, StringComparison.Ordinal));
        }

        [Fact]
        public void ProfileIsPushedToTheServerAndPulledBack()
        {
            // The save goes to the server copy of the profile through the game's online
            // save worker (as WriteSaveCommand sends it) and comes back through the save pipeline
            // (as ProcessSavesCommand reads it at a usual start).
            // The running game's own saves are held meanwhile (and one on its way lands first),
            // so none of them replaces the pushed copy between the push and the pull.
            var behaviour = game.Get<ChangeSaveBehaviour>();
            behaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.Reloading);
            try
            {
                game.Frames(30);
                var online = new ServerSaveIoWorker { ServerApi = game.Get<IServerApi>() };
                Assert.True(Wait(online.Write(game.Get<LocallySavedData>().ClientId, PackedGym(4321))));

                var pulled = Wait(game.Get<SavePipeline>().GetSaveModelAsync(online));
                Assert.False(pulled.HasErrors || pulled.IsEmpty);
                Assert.Equal(4321, pulled.SaveModel.Components.OfType<ProfileSaveModel>().Single().data.coins);
            }
            finally
            {
                behaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.Reloading);
            }
        }

        [Fact]
        public void FacebookLoginLinksTheAccountToTheProfile()
        {
            // Linking: the Friends window's connect button logs in to Facebook and
            // links the account to this profile on the server.
            game.Get<ISocialManager>().SignOutEveryWhere();
            var facebook = ConnectFacebook();

            var id = Wait(facebook.GetUserDataAsync()).userId;
            var status = Wait(game.Get<IServerApi>().GetSocialStatus(SocialNetworkType.Facebook, id));
            Assert.True(status.Result.IsLinked);
            Assert.Equal(ProfileId, status.Result.Id);
        }

        [Fact]
        public void FacebookAccountOfAnotherProfileIsRelinkedWhenThePlayerKeepsTheDevice()
        {
            // Relinking: the Facebook account is linked to another profile with a gym; the
            // login shows the save conflict, and keeping the device's progress moves the link to
            // this profile.
            var other = OtherPlayer();
            UploadGym(other);
            var facebook = game.Get<ISocialManager>().Get<FacebookNetwork>();
            var id = Wait(facebook.GetUserDataAsync()).userId;
            Assert.True(Wait(other.RelinkSocialNetworkAsync(SocialNetworkType.Facebook, id)).IsOk);
            Assert.Equal(other.ProfileId, Wait(game.Get<IServerApi>().GetSocialStatus(SocialNetworkType.Facebook, id)).Result.Id);

            var model = game.Get<Game>();
            bool firstSession = model.IsFirstSession;
            // A player past the first session, with a save on the device, is asked (on the first
            // session the cloud is taken).
            model.IsFirstSession = false;
            var device = game.Get<IInjectionBinder>().GetInstance<ISaveIoWorker>("Offline");
            var deviceSave = Wait(device.Read(null));
            Assert.True(Wait(device.Write(null, PackedGym(100))));
            var legal = GiveConsent();
            game.Get<IPlayerProfileManager>().wasFBConnected = true;
            var window = View<FriendsWindowViewModel>();
            try
            {
                window.TryConnectFacebook();
                var conflict = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.OverlayUi>().saveConflict;
                var keepDevice = conflict.genericView.GetComponent<UnityEngine.UI.Button>("btnUseDevice");
                // The conflict window holds its buttons back for a moment when it shows.
                var enabled = conflict.genericView.GetComponent<UnityEngine.UI.Selectable>("btnUseDevice");
                WaitUntil(() => !enabled.interactable, "no save conflict shown");
                WaitUntil(() => enabled.interactable, "the conflict's buttons stay off");
                keepDevice.onClick.Invoke();
                WaitUntil(() => facebook.State == SocialNetworkState.LoggedInAndSynced, "Facebook did not sync: " + facebook.State);
            }
            finally
            {
                UnityEngine.Object.Destroy(window.gameObject);
                RestoreLegal(legal);
                model.IsFirstSession = firstSession;
                if (deviceSave == null) System.IO.File.Delete(FileSystem.ResourcePaths.Persistent.SaveFullPath);
                else Wait(device.Write(null, deviceSave));
            }
            Assert.Equal(ProfileId, Wait(game.Get<IServerApi>().GetSocialStatus(SocialNetworkType.Facebook, id)).Result.Id);
        }

        /// <summary>The game's server api, whose status request with the linked profile's save fails (a server error).</summary>
        public class DetailedStatusFails : System.Reflection.DispatchProxy
        {
            public IServerApi Server;

            protected override object Invoke(System.Reflection.MethodInfo method, object[] args)
            {
                if (method.Name == nameof(IServerApi.GetSocialStatus) && (bool)args[2])
                    return Task.FromResult(new ApiResponse<GenericResponseStatus, GetSocialStatusResponseData>
                        { GenericStatus = GenericNetworkStatus.ConnectionFailed });
                return method.Invoke(Server, args);
            }
        }

        [Fact]
        public void FacebookLoginEndsUnsyncedWhenTheLinkedSaveDoesNotCome()
        {
            // The Facebook account is linked to another profile and the server fails the second
            // status request, the one with that profile's save: the login ends signed in but not
            // synced, so the next login is not blocked.
            var other = OtherPlayer();
            UploadGym(other);
            var facebook = game.Get<ISocialManager>().Get<FacebookNetwork>();
            var api = game.Get<IServerApi>();
            var id = Wait(facebook.GetUserDataAsync()).userId;
            Assert.True(Wait(other.RelinkSocialNetworkAsync(SocialNetworkType.Facebook, id)).IsOk);
            var failing = System.Reflection.DispatchProxy.Create<IServerApi, DetailedStatusFails>();
            ((DetailedStatusFails)(object)failing).Server = api;
            var legal = GiveConsent();
            game.Get<IPlayerProfileManager>().wasFBConnected = true;
            facebook.ServerApi = failing;
            try
            {
                var login = facebook.LoginAndSync(game.Get<IUserLegal>());
                WaitUntil(() => login.IsCompleted, "the login did not end");
                Assert.Null(login.Exception);
                Assert.Equal(SocialNetworkState.LoggedIn, facebook.State);
            }
            finally
            {
                facebook.ServerApi = api;
                Assert.True(Wait(api.RelinkSocialNetworkAsync(SocialNetworkType.Facebook, id)).IsOk);
                var again = facebook.LoginAndSync(game.Get<IUserLegal>());
                WaitUntil(() => again.IsCompleted, "the next login did not end");
                RestoreLegal(legal);
            }
            Assert.Equal(SocialNetworkState.LoggedInAndSynced, facebook.State);
        }

        [Fact]
        public void FollowAndUnfollowAnotherPlayer()
        {
            // A player with a gym and a social profile is suggested; following makes them
            // a followee on the server and in the friends list, unfollowing takes them out.
            var other = OtherPlayer();
            UploadGym(other);
            Assert.True(Wait(other.LinkSocialNetworkAsync(SocialNetworkType.Facebook, "fb-" + Guid.NewGuid().ToString("N"), "Other")).IsOk);
            var friends = (NetworkFriendsManager)game.Get<IFriendsManager>();
            var updates = new List<List<Player>>();
            Action<List<Player>> listener = list => updates.Add(list);
            game.Get<SocialFriendsUpdated>().AddListener(listener);
            try
            {
                Wait(friends.RefreshFriendsFromServer());
                var stranger = friends.Friends.Single(p => p.ProfileId == other.ProfileId);
                Assert.NotEqual(PlayerType.Followee, stranger.Type);

                friends.Follow(stranger);
                WaitUntil(() => friends.Friends.Any(p => p.ProfileId == other.ProfileId && p.Type == PlayerType.Followee), "not followed");
                Assert.Contains(updates, list => list.Any(p => p.ProfileId == other.ProfileId && p.Type == PlayerType.Followee));
                var (_, onServer) = Wait(game.Get<IServerApi>().GetFriendsAsync());
                Assert.Contains(onServer, f => f.profileId == other.ProfileId && f.isFollowee);

                Wait(friends.Unfollow(friends.Friends.Single(p => p.ProfileId == other.ProfileId)).ContinueWith(t => true));
                WaitUntil(() => friends.Friends.All(p => p.ProfileId != other.ProfileId || p.Type != PlayerType.Followee), "not unfollowed");
                (_, onServer) = Wait(game.Get<IServerApi>().GetFriendsAsync());
                Assert.DoesNotContain(onServer, f => f.profileId == other.ProfileId);
            }
            finally
            {
                game.Get<SocialFriendsUpdated>().RemoveListener(listener);
            }
        }

        [Fact]
        public void FindFriendsShowsEverySuggestedPlayer()
        {
            // The friends window's find tab holds a row for each player the server
            // suggests (the window tells players apart by their social network id).
            for (int i = 0; i < 4; i++)
            {
                var other = OtherPlayer();
                UploadGym(other);
                if (i < 2) Assert.True(Wait(other.LinkSocialNetworkAsync(SocialNetworkType.Facebook, "fb-" + Guid.NewGuid().ToString("N"), "Other")).IsOk);
            }
            var friends = (NetworkFriendsManager)game.Get<IFriendsManager>();
            Wait(friends.RefreshFriendsFromServer());
            // The GUI root's friends window, its find-friends tab tapped.
            game.Dispatch("WindowRequestSignal", "FriendsList");
            game.Frames(2);
            var window = UnityEngine.Object.FindObjectOfType<FriendsWindowViewModel>();
            try
            {
                window.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(t => t.name == "FindFriendsTab").isOn = true;
                var suggested = friends.Friends.Where(p => p.Type == PlayerType.Stranger).Select(p => p.ProfileId).OrderBy(id => id);
                Assert.Equal(suggested, window.VisibleItems.Select(v => v.Player.ProfileId).OrderBy(id => id));
            }
            finally
            {
                game.Dispatch("WindowHideRequest");
                game.Frames(2);
            }
        }

        [Fact]
        public void FriendsWindowLosingTheNetworkShowsTheFriendsTabsRows()
        {
            // The friends window open on its followers tab loses the network: it goes back to the
            // friends tab, and its rows are that tab's (only the premade character is kept offline).
            game.Get<WindowWithOptionsRequest>().Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.FriendsList(),
                new FriendWindowOptions { Category = FriendsTabType.Followers });
            game.Frames(5);
            var window = UnityEngine.Object.FindObjectOfType<FriendsWindowViewModel>();
            try
            {
                game.Get<NetworkStatusChanged>().Dispatch(GenericNetworkStatus.NetworkUnavailable);
                game.Frames(2);
                Assert.Equal((int)FriendsTabType.Friends, window.CurrentTab);
                Assert.True(Assert.Single(window.VisibleItems).Player.IsLina);
            }
            finally
            {
                game.Get<NetworkStatusChanged>().Dispatch(GenericNetworkStatus.OK);
                game.Dispatch("WindowHideRequest");
                game.Frames(5);
            }
        }

        [Fact]
        public void LeaderboardListsThePlayerOnceConnected()
        {
            // The leaderboard window loads the global ranking; the player's own record
            // comes with it.
            ConnectFacebook();
            var window = View<GalraLio.MyGym.View.UI.LeaderboardWindowViewModel>();
            try
            {
                window.SwitchToEveryone();
                WaitUntil(() => !window.IsLoading, "the leaderboard did not load");
                Assert.False(window.ErrorHappened);
                Assert.False(window.IsNotConnectedToSocialNetwork);
                Assert.True(window.MyRecord.IsMe);
                Assert.Contains(window.AllRecords, r => r.IsMe && r.PlayerPlace == window.MyRecord.PlayerPlace);
                Assert.Equal(1, window.FirstPlace);

                // Around the player, one of the first ten: the page starts at the first place.
                Assert.InRange(window.MyRecord.PlayerPlace, 1, 10);
                window.LoadAroundPlayer();
                WaitUntil(() => !window.IsLoading, "the leaderboard did not load");
                Assert.Equal(1, window.FirstPlace);
            }
            finally
            {
                UnityEngine.Object.Destroy(window.gameObject);
            }
        }

        [Fact]
        public void MailboxDropsMessagesThatNeedNothingMore()
        {
            // A gift from a friend reaches the mailbox; the game reads it on refresh and
            // removes it from the server, as it needs nothing more.
            var messaging = StartSession();
            var friend = OtherPlayer();
            Assert.True(Wait(friend.NetworkCore.SendAsync(new GalraLio.MyGym.Modules.Xmas.Network.GiveGiftRequest(ProfileId))).IsOk);
            var mail = Wait(game.Get<IServerApi>().GetAllMessages(DateTime.MinValue));
            var gift = Assert.Single(mail.Result.messages.OfType<GalraLio.MyGym.Modules.Xmas.Network.ChristmasGiftMessage>(), m => m.Sender == friend.ProfileId);

            game.Dispatch("RefreshMessages");
            WaitUntil(() => Wait(game.Get<IServerApi>().GetAllMessages(DateTime.MinValue)).Result.messages.All(m => m.Id != gift.Id), "the gift was not removed");
            Assert.DoesNotContain(messaging.Queue.Messages, m => m.Id == gift.Id);
        }

        [Fact]
        public void VisitAFriendsGymLikeItRepairForThemAndComeBack()
        {
            // A friend's gym opens read-only in demo mode
            // from their save on the server; the player likes it and repairs the equipment the
            // friend asked help for; then the player's own gym comes back.
            var model = game.Get<Game>();
            int coins = game.Get<IWallet>().GetAmountOf(CurrencyType.Coins);
            var friend = OtherPlayer();
            UploadGym(friend);
            const int brokenId = 7;
            Assert.True(Wait(friend.AskForHelpAsync(brokenId)).IsOk);

            int loads = model.GameStateGameCount;
            game.Get<SwitchToAnotherGym>().Dispatch(new Player(new FriendInfo { profileId = friend.ProfileId }));
            try
            {
                WaitUntil(() => model.IsInDemoMode && model.GameStateGameCount > loads, "the friend's gym did not open");
                Assert.Equal(friend.ProfileId, game.Get<GalraLio.MyGym.Logic.Rooms.GymOwner>().Owner.ProfileId);
                // The friend's profile, read-only: a friend's gym keeps no wallet of its own.
                var profile = game.Get<IPlayerProfileManager>();
                Assert.IsType<GalraLio.MyGym.Logic.PlayerProfile.Facade.LogicPlayerProfileDemo>(profile);
                Assert.Equal(500, ((IPersistent<ProfileSaveModel>)profile).Serialize().data.coins);

                // The HUD's likes panel shows the gym's likes; the player's like is sent
                // as the panel goes with the friend's gym (below).
                var likes = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.HUD.Elements.LikesPanelViewModel>();
                WaitUntil(() => likes.LikesAvailable, "no likes shown");
                Assert.Equal(0, likes.Likes);
                likes.GetComponentInChildren<UnityEngine.UI.Toggle>().isOn = true;
                Assert.Equal(1, likes.Likes);

                // Each tap on the friend's repair panel adds to the repair; at 100 % the
                // help is sent and the friend gets the fix in their mailbox.
                var repair = View<GalraLio.MyGym.View.UI.HUD.Repair.FriendRepairPanelViewModel>();
                repair.EquipId = brokenId;
                for (int tap = 0; tap < 25 && repair.Percents < 100; tap++) repair.RepairStep();
                Assert.Equal(100, repair.Percents);
                WaitUntil(() => Wait(friend.GetAllMessages(DateTime.MinValue)).Result.messages.OfType<EquipmentFixedMessage>()
                    .Any(m => m.EquipmentId == brokenId && m.ProfileId == ProfileId), "the fix did not reach the friend");
                UnityEngine.Object.Destroy(repair.gameObject);
            }
            finally
            {
                // The HUD's back button, as the player leaves the friend's gym.
                loads = model.GameStateGameCount;
                UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.GUIRoot>().hud.Get<GalraLio.MyGym.View.UI.HUD.Elements.Buttons.BackHudButton>().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                for (int i = 0; i < 600 && !(model.IsInMainMode && model.GameStateGameCount > loads); i++) game.Frames(1);
            }
            Assert.True(model.IsInMainMode && model.GameStateGameCount > loads, "the player's gym did not come back");
            WaitUntil(() => Wait(friend.GetLikesAsync(friend.ProfileId)).Result.Likes == 1, "the like did not reach the server");
            // The own gym's start is played to its end, as after any reload.
            game.Settle();
            Assert.Equal(coins, game.Get<IWallet>().GetAmountOf(CurrencyType.Coins));
        }

        [Fact]
        public void OwnersRepairPanelAsksFriendsForHelpAndTheirFixComesBack()
        {
            // In the player's own gym, a machine worn out by its exercises breaks; tapped, it
            // brings the HUD's repair panel, whose "ask friends" posts the request and "share"
            // passes it on; a friend's repair answers it and the fix comes back in the mailbox.
            StartSession();
            var friend = OtherPlayer();
            var equipment = game.Get<IEquipmentManager>();
            game.Get<IPlayerProfileManager>().AddPriceAsReward(new ItemPrice(100.Of<FitBucks>()), new GalraLio.MyGym.Core.Analytics.SpendingInfo("Test", "Test"), false);
            int id = ((EquipmentManagerBase)equipment).CreateEquipment(1, new EquipmentPlacement(new RoomCoordinates(4, 1), 0));
            var machine = equipment.FindEquipmentById(id);
            machine.Skippable.TrySkipAsync(null);
            game.Frames(2);
            equipment.SelectEquipmentRequest(EquipmentData.InvalidId);
            var exercise = machine.estateType.exercises.Last();
            for (int i = 0; i < 200 && machine.state == EquipmentState.Idle; i++)
            {
                machine.SchedulePendingExercise();
                machine.StartPendingExercise(PersonData.InvalidId, exercise, 1);
                machine.EndExercise();
            }
            Assert.Equal(EquipmentState.Broken, machine.state);

            var panel = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.GUIRoot>().hud.GetComponentInChildren<RepairPanelViewModel>(true);
            var go = panel.gameObject;
            Assert.False(go.activeSelf);
            try
            {
                var actor = UnityEngine.Object.FindObjectsOfType<EquipmentActor>().Single(a => ((IEquipmentActor)a).id == id);
                ((UnityEngine.EventSystems.IPointerClickHandler)actor).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
                game.Frames(2);
                Assert.True(go.activeSelf);
                Assert.Equal(id, panel.EquipmentId);
                Assert.False(panel.HelpAlreadyRequested);

                var ask = go.transform.Find("btnAskForHelp").gameObject;
                ask.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                WaitUntil(() => panel.HelpAlreadyRequested, "the help request was not sent");
                Assert.Equal(EquipmentState.BrokenHelpRequested, machine.state);
                // Asked once, the ask button goes: no second request.
                Assert.False(ask.activeSelf);
                // Its share button tells the friends and closes the panel.
                panel.ShareRequest();
                Assert.False(go.activeSelf);

                Assert.True(Wait(friend.ProvideHelpAsync(ProfileId, id)).IsOk);
                game.Dispatch("RefreshMessages");
                WaitUntil(() => machine.state == EquipmentState.BrokenHelpReceived, "the friend's fix did not come back");
                Assert.Equal(friend.ProfileId, machine.LatestFixedMessage.ProfileId);

                // The fixed icon's tap confirms the fix: the machine is ready again and the fix
                // leaves the mailbox, so the next start does not read it again.
                game.Frames(2);
                UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.OverheadUI.Components.FixedEquipIcon>().OnClick.Invoke();
                Assert.Equal(EquipmentState.Idle, machine.state);
                WaitUntil(() => !Wait(game.Get<IServerApi>().GetAllMessages(DateTime.MinValue)).Result.messages.OfType<EquipmentFixedMessage>()
                    .Any(m => m.EquipmentId == id), "the fix stayed in the mailbox");
            }
            finally
            {
                equipment.SelectEquipmentRequest(EquipmentData.InvalidId);
                game.Frames(2);
            }
        }

        [Fact]
        public void DebugPanelsFastBreakageWearsAUsedMachineByItsFastCosts()
        {
            // The debug panel's fast equipment breakage makes each exercise cost the
            // DebugHacks' fast costs (30–60 HP), so that a machine breaks within a few uses.
            var dbg = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.GUIRoot>().dbgView;
            var equipment = game.Get<IEquipmentManager>();
            int id = ((EquipmentManagerBase)equipment).CreateEquipment(1, new EquipmentPlacement(new RoomCoordinates(6, 1), 0));
            var machine = equipment.FindEquipmentById(id);
            machine.Skippable.TrySkipAsync(null);
            game.Frames(2);
            equipment.SelectEquipmentRequest(EquipmentData.InvalidId);
            var exercise = machine.estateType.exercises.Last();
            var cost = GalraLio.MyGym.Logic.DebugHacks.fastEquipmentBreakageCosts[machine.estateType.GetExerciseTier(exercise)];
            int health = machine.health;
            dbg.gameObject.SetActive(true);
            try
            {
                dbg.fastEquipmentBreakage.isOn = true;
                machine.SchedulePendingExercise();
                machine.StartPendingExercise(PersonData.InvalidId, exercise, 1);
                machine.EndExercise();
                Assert.InRange(health - machine.health, cost.minHPCost, cost.maxHPCost);
            }
            finally
            {
                GalraLio.MyGym.Logic.DebugHacks.fastEquipmentBreakage = false;
                dbg.gameObject.SetActive(false);
            }
        }

        [Fact]
        public void ContactSupportOpensAMailWithTheProfileAndVersion()
        {
            // The settings window's mail button dispatches ContactSupportRequest.
            game.Get<ContactSupportRequest>().Dispatch(new SupportRequest { Topic = "Help me", Message = "Hello" });
            var line = game.Output.Split('\n').Last(l => l.StartsWith("Application.OpenURL: mailto:", StringComparison.Ordinal));
            Assert.Contains("mailto:" + game.Get<AppSettings>().Data.SupportEmail + "?subject=Help%20me", line);
            Assert.Contains("Profile%20ID%3a%20" + ProfileId, line, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("&body=Hello", line);
        }

        [Fact]
        public void FirstFacebookConnectGivesTheBonusOnce()
        {
            // FacebookBonusListener pays the balance's fit bucks when Facebook first logs
            // in and syncs (the Friends window's button), and marks the profile so it pays once.
            var profile = game.Get<IPlayerProfileManager>();
            var wallet = game.Get<IWallet>();
            var facebook = game.Get<ISocialManager>().Get<FacebookNetwork>();
            int reward = GalraLio.MyGym.Data.DataTables.instance.balanceData.Social.facebookConnectReward;
            Assert.True(reward > 0);
            profile.wasFBConnected = false;
            int bucks = wallet.GetAmountOf(CurrencyType.FitBucks);
            var before = GiveConsent();
            try
            {
                var window = View<FriendsWindowViewModel>();
                window.TryConnectFacebook();
                WaitUntil(() => profile.wasFBConnected, "no bonus for the first connect: " + facebook.State);
                Assert.Equal(bucks + reward, wallet.GetAmountOf(CurrencyType.FitBucks));
                UnityEngine.Object.Destroy(window.gameObject);

                // A later connect pays nothing.
                var again = facebook.LoginAndSync(game.Get<IUserLegal>());
                WaitUntil(() => again.IsCompleted, "the second connect did not end");
                Assert.Equal(SocialNetworkState.LoggedInAndSynced, facebook.State);
                Assert.Equal(bucks + reward, wallet.GetAmountOf(CurrencyType.FitBucks));
            }
            finally
            {
                RestoreLegal(before);
            }
        }
    }
}
