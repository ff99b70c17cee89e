using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Legal.Views;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Commands.Game;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Strange.Signals.Tutorial;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.News;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;
using strange.extensions.injector.api;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// The game scene's start and the chain after the launch (legal check, splash, tutorials,
    /// offers, news, rate-us), and the UI-side jobs around it: legal consent, tutorials, rate-us,
    /// language and the settings' links.
    /// </summary>
    [Collection("Game")]
    public class StartChainTests
    {
        private readonly GameFixture game;

        public StartChainTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void FirstStartRunsTheGameSceneSequenceToItsEnd()
        {
            // The main mode's logic is bound (GameModeContext), and the sequence opened the terms
            // of use, then the consent, and went on once both were accepted.
            Assert.IsType<LogicPlayerProfileGame>(game.Get<ILogicPlayerProfile>());
            int terms = game.Output.IndexOf("Showing GalraLio.MyGym.View.UI.WindowTypes.TermsOfUse", StringComparison.Ordinal);
            int consent = game.Output.IndexOf("Showing GalraLio.MyGym.View.UI.WindowTypes.LegalConsent", StringComparison.Ordinal);
            int accepted = game.Output.IndexOf("Consent to process personal data: True", StringComparison.Ordinal);
            Assert.True(terms >= 0 && consent > terms && accepted > consent, game.Output);
            // The splash is gone, the first tutorial was started (it runs through level 1), and
            // the news were checked: the mailbox shows the unread welcome news.
            Assert.Null(Object.FindObjectOfType<SplashScreenView>());
            Assert.True(game.Get<LogicTutorial>().IsTutorialRunning<InitialTutorialSequence>());
            var mailbox = Object.FindObjectOfType<MailboxCityObject>();
            Assert.True(mailbox.GetComponent<Animator>().GetBool("HasUnreadMessages"));
        }
        [Fact]
        public void LegalStartupCheckAsksOnlyForNewTermsAndKeepsARevokedConsent()
        {
            var legal = game.Get<IUserLegal>();
            var persistent = (IPersistent<LegalSaveModel>)legal;
            int version = game.Get<LegalDataProvider>().Version;
            // What the first start's answers left in the component saved under "Legal".
            var accepted = persistent.Serialize();
            Assert.True(accepted.TermsOfUseAccepted && accepted.PersonalDataProcessingConsentGiven && accepted.LastAcceptedTermsOfUseVersion == version);
            try
            {
                // Accepted rules of this version: no window.
                Assert.True(Check(legal).Result);
                Assert.Null(Object.FindObjectOfType<TermsOfUseWindowViewModel>());

                // A consent revoked from the settings: the check answers false and asks nothing.
                persistent.Deserialize(new LegalSaveModel { TermsOfUseAccepted = false, LastAcceptedTermsOfUseVersion = version });
                var revoked = Check(legal);
                Assert.True(revoked.IsCompleted && !revoked.Result);
                Assert.Null(Object.FindObjectOfType<TermsOfUseWindowViewModel>());

                // Terms newer than those accepted are asked again; once accepted (the consent was
                // given already) the check answers true and records the new version.
                persistent.Deserialize(new LegalSaveModel { TermsOfUseAccepted = true, LastAcceptedTermsOfUseVersion = version - 1, PersonalDataProcessingConsentGiven = true });
                var newer = Check(legal);
                Assert.False(newer.IsCompleted);
                Assert.NotNull(Object.FindObjectOfType<TermsOfUseWindowViewModel>());
                game.Dispatch("TermsOfUseWindowViewModel.OnAccepted");
                game.Frames(30);
                Assert.True(newer.IsCompleted && newer.Result);
                Assert.Equal(version, persistent.Serialize().LastAcceptedTermsOfUseVersion);
                Assert.Null(Object.FindObjectOfType<TermsOfUseWindowViewModel>());
            }
            finally
            {
                persistent.Deserialize(accepted);
            }
        }

        private Task<bool> Check(IUserLegal legal)
        {
            var check = legal.PerformStartupCheck();
            game.Frames(15);
            return check;
        }

        [Fact]
        public void RevokingTheConsentFromTheSettingsAsksFirst()
        {
            var legal = game.Get<IUserLegal>();
            int from = game.Output.Length;
            OpenSettings();
            game.Dispatch("SettingsWindowViewModel.RevokeConsentRequested");
            game.Frames(15);
            // The warning is on screen; the player cancels, and nothing is revoked.
            Assert.NotNull(Object.FindObjectOfType<ModalConfirmWindow>());
            game.Dispatch("ModalConfirmWindow.OnCancelClick");
            game.Frames(15);
            Assert.True(legal.HasGivenConsentToProcessPersonalData);
            Assert.DoesNotContain("/api/profile/revoke/", game.Output.Substring(from));
        }

        [Fact]
        public void ForcedTutorialRunsBlockingSavesUntilItsPrefabCompletesIt()
        {
            var tutorial = game.Get<LogicTutorial>();
            var blocking = new List<SaveBehaviour>();
            Action<SaveBehaviour, SaveBlockingContext> listener = (behaviour, context) => { if (context == SaveBlockingContext.Tutorial) blocking.Add(behaviour); };
            int finished = 0;
            Action onFinished = () => finished++;
            var saves = game.Get<ChangeSaveBehaviour>();
            saves.AddListener(listener);
            game.Get<OnTutorialFinished>().AddListener(onFinished);
            try
            {
                game.Dispatch("ForceTutorialStart", "ThirdLevelExercisesTutorial");
                Assert.True(tutorial.IsTutorialRunning<ThirdLevelExercisesTutorialSequence>());
                Assert.True(tutorial.IsAnyTutorialRunning);
                var running = Object.FindObjectOfType<ThirdLevelExercisesTutorialSequence>();
                Assert.Equal("Active Scenarios", running.transform.parent.name);
                Assert.Equal(new[] { SaveBehaviour.SaveDisabled }, blocking);

                // Its prefab holds no steps here: its state machine's last step completes it when
                // it runs: saves go on, it is recorded as finished and gone.
                game.Frames(5);
                Assert.Equal(new[] { SaveBehaviour.SaveDisabled, SaveBehaviour.SaveEnabled }, blocking);
                Assert.Equal(1, finished);
                Assert.False(tutorial.IsAnyTutorialRunning);
                Assert.True(tutorial.IsTutorialFinished<ThirdLevelExercisesTutorialSequence>());
                Assert.Null(Object.FindObjectOfType<ThirdLevelExercisesTutorialSequence>());
            }
            finally
            {
                saves.RemoveListener(listener);
                game.Get<OnTutorialFinished>().RemoveListener(onFinished);
                if (tutorial.IsAnyTutorialRunning) tutorial.CompleteCurrentTutorial();
            }
        }

        // Below level 3 the room manager leaves the visitors' queues to the
        // tutorials; the first start's tutorial (tutorials on, level 1) starts them and runs until
        // the level's end, so visitors come by themselves and wait in the Club's queue (no test
        // sends one there), at a second start at level 1 it runs again and new ones come, and the
        // level-up ends it.
        [Fact]
        public void FirstStartsTutorialBringsVisitorsAtEveryStartOfLevelOneAndEndsAtItsLevelUp()
        {
            Assert.True(game.Get<LogicTutorial>().IsTutorialRunning<InitialTutorialSequence>());
            var persons = game.Get<IPersonManager>();
            bool Queued() => persons.persons.Values.Any(p => p is PersonVisitor && p.roomType == RoomType.Club && p.state == PersonState.InQueue);
            for (int i = 0; i < 1800 && !Queued(); i++) game.Frames(1);
            Assert.True(Queued());

            var model = game.Get<Game>();
            int loads = model.GameStateGameCount, last = persons.persons.Keys.Max();
            game.Get<ReloadGameCompletely>().Dispatch();
            for (int i = 0; i < 900 && model.GameStateGameCount == loads; i++) game.Frames(1);
            game.Settle();
            Assert.Equal(1, game.Get<ILogicPlayerProfile>().level);
            Assert.True(game.Get<LogicTutorial>().IsTutorialRunning<InitialTutorialSequence>());
            persons = game.Get<IPersonManager>();
            // A visitor of the Club kicked: the queue moves and a new one comes.
            var idle = persons.persons.Values.First(p => p is PersonVisitor && p.roomType == RoomType.Club && p.state == PersonState.Idle);
            Assert.True(game.Get<ILogicPersonManager>().KickRequest(idle.id));
            bool Came() => persons.persons.Values.Any(p => p is PersonVisitor && p.roomType == RoomType.Club && p.id > last);
            for (int i = 0; i < 3600 && !Came(); i++) game.Frames(1);
            Assert.True(Came());

            // The level's end ends it, and the next ones start: level 2's daily quests' (blank here,
            // ended at once), then level 2's own, which runs.
            var tutorial = game.Get<LogicTutorial>();
            game.Get<IPlayerProfileManager>().AddExperience(DataTables.instance.playerLevels[1].exp);
            game.Frames(30);
            Assert.True(tutorial.IsTutorialFinished<InitialTutorialSequence>());
            Assert.True(tutorial.IsTutorialFinished<DailyQuestTutorialSequence>());
            Assert.True(tutorial.IsTutorialRunning<SecondVisitorTutorialSequence>());
        }

        [Fact]
        public void RateUsOpensTheStoreAndIsNotAskedAgain()
        {
            var profile = game.Get<ILogicPlayerProfile>();
            profile.alreadyRateUs = false;
            // The start chain's rate-us step goes on when it hears of the window's close.
            var closed = new List<WindowType>();
            Action<WindowType> onClosed = closed.Add;
            game.Get<WindowClosed>().AddListener(onClosed);
            // Asked for a frame after another window (the leaderboard), which shows first: the
            // rate-us window still opens, over it.
            game.Get<WindowRequestSignal>().Dispatch(new Leaderboard());
            game.Frames(1);
            game.Get<WindowRequestSignal>().Dispatch(new RateUs());
            game.Frames(15);
            Assert.NotNull(Object.FindObjectOfType<RateUsViewModel>());
            game.Dispatch("RateUsViewModel.RateUs");
            game.Frames(15);
            game.Get<WindowClosed>().RemoveListener(onClosed);
            Assert.Contains(closed, type => type is RateUs);
            Assert.True(profile.alreadyRateUs);
            Assert.Contains("Application.OpenURL: " + game.Get<IStoreUrlProvider>().StoreUrl, game.Output);
            Assert.Null(Object.FindObjectOfType<RateUsViewModel>());

            // The check after the launch asks for the window only from showRateUsLevel on, and
            // never once rated.
            var requested = new List<WindowType>();
            Action<WindowType> listener = requested.Add;
            var windows = game.Get<WindowRequestSignal>();
            windows.AddListener(listener);
            try
            {
                TryShowRateUs();
                profile.alreadyRateUs = false;
                Assert.True(profile.level < DataTables.instance.balanceData.Constants.showRateUsLevel);
                TryShowRateUs();
                Assert.Empty(requested);
            }
            finally
            {
                windows.RemoveListener(listener);
            }
        }

        private void TryShowRateUs()
        {
            var command = new TryShowRateUsWindowCommand();
            game.Get<IInjectionBinder>().injector.Inject(command, false);
            command.Execute();
            game.Frames(5);
        }

        [Fact]
        public void SettingsShowLegalTextsAndOpenTheGamesPages()
        {
            OpenSettings();
            // Two legal texts in one session, each in the window's pop-up, which its Ok hides.
            var popUp = Object.FindObjectOfType<SettingsWindow>().GetComponentInChildren<LegalTextPopUpViewModel>(true);
            foreach (var text in new[] { "OpenPrivacyPolicy", "OpenTermsOfUse" })
            {
                game.Dispatch("SettingsWindowViewModel." + text);
                Assert.True(popUp.gameObject.activeSelf, text);
                popUp.Ok();
                game.Frames(15);
            }
            game.Dispatch("SettingsWindowViewModel.OpenGalraLioPage");
            Assert.Contains("Application.OpenURL: http://gamestudio.example/", game.Output);
            game.Dispatch("SettingsWindowViewModel.OpenInstagramPage");
            game.Frames(15);
            Assert.Contains("Application.OpenURL: https://www.instagram.com/example_gym", game.Output);
            OpenSettings();
            game.Dispatch("SettingsWindowViewModel.OpenFacebookPage");
            game.Frames(15);
            Assert.Contains("Application.OpenURL: https://www.facebook.com/example-gym", game.Output);
            // Opening a page closes the settings.
            Assert.Null(Object.FindObjectOfType<SettingsWindow>());
        }

        [Fact]
        public void LanguageChoiceListsTheLanguagesAndKeepsTheChosenOne()
        {
            OpenSettings();
            game.Dispatch("SettingsWindowViewModel.ChooseLanguage");
            var settings = Object.FindObjectOfType<SettingsWindowViewModel>();
            Assert.Equal((int)SettingsWindow.Tab.Localization, settings.Tab);
            Assert.Equal(new[] { "English", "Deutsch" }, settings.Languages.Select(item => item.Name));
            // What a language's item does before it reloads the gym (ReloadGym, GlobalContext's
            // reload sequence): Loc takes the language from the full tables and keeps the choice.
            var chosen = Loc.instance.allSupportedLanguages.Last();
            Loc.instance.SetLanguage(chosen.localizationId, settings.LocalizationDataProvider);
            Assert.Equal(chosen.localizationId, PlayerPrefs.GetString(Loc.LanguagePrefsKey));
            Assert.Equal(chosen.localizationId, Loc.instance.currentLanguageInfo.localizationId);
            Assert.Equal("Weiter", Loc.Get("idContinue"));
            Loc.instance.SetLanguage("en", settings.LocalizationDataProvider);
            Assert.Equal("Continue", Loc.Get("idContinue"));
            Assert.Same(game.Get<ReloadGym>(), settings.ReloadGym);
            game.Get<WindowHideRequest>().Dispatch();
            game.Frames(5);
        }

        private void OpenSettings()
        {
            game.Get<WindowRequestSignal>().Dispatch(new Settings());
            game.Frames(15);
        }
    }
}
