using System.Linq;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using Xunit;

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// Visitors, quests and rewards (shared/JOBS.md rows 43–50), played in the running game.
    /// </summary>
    [Collection("Game")]
    public class QuestsTests
    {
        private readonly GameFixture game;

        public QuestsTests(GameFixture game)
        {
            this.game = game;
        }

        private int Coins => game.Get<IWallet>().GetAmountOf(CurrencyType.Coins);

        /// <summary>Experience up to the next level, as quests pay it.</summary>
        private void LevelUp()
        {
            var profile = game.Get<IPlayerProfileManager>();
            int level = profile.level;
            for (int i = 0; i < 1000 && profile.level == level; i++)
                profile.AddExperience(10);
            Assert.Equal(level + 1, profile.level);
        }

        // Row 50: XP → LevelUpSignal → ShowLevelUpWindowComand shows the window; closing it pays
        // the new level's reward.
        [Fact]
        public void LevelUpShowsTheWindowAndClosingItPaysTheLevelReward()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            int coins = Coins;

            LevelUp();
            game.Frames(2);
            Assert.True(gui.levelUp.isVisible);
            int reward = game.Get<ILogicPlayerProfile>().levelUpReward.value;
            Assert.True(reward > 0);
            Assert.Equal(coins, Coins);

            gui.levelUp.Hide();
            game.Frames(2);
            Assert.Equal(coins + reward, Coins);
        }

        // Row 46: a tap on today's item of the daily bonus calendar credits its reward once.
        [Fact]
        public void DailyBonusTapOnTodayCreditsTheRewardOnce()
        {
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var presenter = UnityEngine.Object.FindObjectOfType<PresentationQuests>();
            var logic = game.Get<LogicQuests>().DailyBonus;
            // A first session builds the calendar at the first level-up.
            if (logic.items?[0] == null)
            {
                LevelUp();
                gui.levelUp.Hide();
            }
            int day = logic.currentDay;
            var reward = logic.items[day].data.reward;
            Assert.True(reward.value > 0 || reward.resources.Count > 0);

            presenter.dailyBonus.UpdateView();
            int coins = Coins;
            int bucks = game.Get<IWallet>().GetAmountOf(CurrencyType.FitBucks);
            presenter.dailyBonus.OnItemClick(gui.dailyBonus.items[day]);
            game.Frames(2);
            Assert.True(logic.items[day].data.claimed);
            Assert.True(logic.accepedByUser);
            int gained = Coins - coins + game.Get<IWallet>().GetAmountOf(CurrencyType.FitBucks) - bucks;
            Assert.True(gained > 0 || reward.resources.Count > 0);

            // A second tap on the same day pays nothing.
            coins = Coins;
            presenter.dailyBonus.OnItemClick(gui.dailyBonus.items[day]);
            Assert.Equal(coins, Coins);
        }
    }
}
