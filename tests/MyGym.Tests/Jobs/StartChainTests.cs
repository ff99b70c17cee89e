using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.News;
using GalraLio.MyGym.View.UI;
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
            // The splash is gone, the first tutorial was started (and followed to its end), and
            // the news were checked: the mailbox shows the unread welcome news.
            Assert.Null(Object.FindObjectOfType<SplashScreenView>());
            Assert.True(game.Get<LogicTutorial>().IsTutorialFinished<InitialTutorialSequence>());
            var mailbox = Object.FindObjectOfType<MailboxCityObject>();
            Assert.True(mailbox.GetComponent<Animator>().GetBool("HasUnreadMessages"));
        }
    }
}
