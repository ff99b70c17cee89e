using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// The debug panel of the development build (DbgView, opened by the HUD's cheats button),
    /// played in the running game.
    /// </summary>
    [Collection("Game")]
    public class DebugPanelTests
    {
        private readonly GameFixture game;

        public DebugPanelTests(GameFixture game)
        {
            this.game = game;
        }

        private int Coins => game.Get<IWallet>().GetAmountOf(CurrencyType.Coins);

        private int Bucks => game.Get<IWallet>().GetAmountOf(CurrencyType.FitBucks);

        // The panel's add money gives the coins and bucks typed in its fields (an empty field is
        // refused), its add-exp-to-level raises the level by one with the level-up window, and its
        // tutorial toggle switches the no-tutorials mode on, kept for the next start: no tutorial
        // starts, so none holds the saves (nor the rooms' queues below level 3).
        [Fact]
        public void DebugPanelGivesTheTypedMoneyALevelAndSwitchesTheTutorialsOff()
        {
            var gui = Object.FindObjectOfType<GUIRoot>();
            var panel = gui.dbgView;
            var tutorial = game.Get<LogicTutorial>();
            panel.gameObject.SetActive(true);
            try
            {
                int coins = Coins, bucks = Bucks;
                panel.inputAddCoins.text = "150";
                panel.inputAddFitBucks.text = "";
                panel.btnMoarMoney.onClick.Invoke();
                Assert.Equal(coins, Coins);
                panel.inputAddFitBucks.text = "20";
                panel.btnMoarMoney.onClick.Invoke();
                Assert.Equal(coins + 150, Coins);
                Assert.Equal(bucks + 20, Bucks);

                var profile = game.Get<ILogicPlayerProfile>();
                int level = profile.level;
                panel.btnAddExpToLevel.onClick.Invoke();
                game.Frames(2);
                Assert.Equal(level + 1, profile.level);
                Assert.True(gui.levelUp.isVisible);
                gui.levelUp.Hide();

                panel.toggleTutorial.isOn = false;
                Assert.False(tutorial.TutorialsEnabled);
                Assert.Equal(1, PlayerPrefs.GetInt("dbgNoTutorials"));
                tutorial.StartNeededSequences();
                Assert.False(tutorial.IsAnyTutorialRunning);
            }
            finally
            {
                panel.toggleTutorial.isOn = true;
                panel.gameObject.SetActive(false);
                game.FinishTutorials();
            }
        }
    }
}
