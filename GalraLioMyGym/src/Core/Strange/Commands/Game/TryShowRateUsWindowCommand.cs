/*
 * Shows the RateUs window when the player has reached the balance level, no tutorial is running,
 * the game has started and the player has not rated yet. The command stays retained until that
 * window closes.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
    public class TryShowRateUsWindowCommand : Command
    {
        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }
        [Inject]
        public DataTables DataTables { get; set; }
        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        [Inject]
        public Logic.Core.Game Game { get; set; }
        [Inject]
        public WindowClosed WindowClosed { get; set; }
      
        public override void Execute()
        {
            Retain();
            
            // The listener is added before the check; the else branch removes it again along with
            // Release.
            WindowClosed.AddListener(OnWindowClosed);
            
            var balanceData = DataTables.instance.balanceData;
            // For example, with showRateUsLevel 5 a level-5 player qualifies and a level-4 player
            // does not.
            if (PlayerProfile.level >= balanceData.Constants.showRateUsLevel
                && !LogicTutorial.IsAnyTutorialRunning
                && Game.HasStarted
                && !PlayerProfile.alreadyRateUs)
            {
                WindowRequestSignal.Dispatch(new RateUs());
            }
            else
            {
                WindowClosed.RemoveListener(OnWindowClosed);
                Release();
            }
        }

        private void OnWindowClosed(WindowType windowTypes)
        {
            // Other windows closing in the meantime are ignored, so only the RateUs close ends the
            // command.
            if (windowTypes is RateUs)
            {
                WindowClosed.RemoveListener(OnWindowClosed);
                Release();
            }
            
        }
    }
}
