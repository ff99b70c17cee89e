/*
 * Extends the empty base preparation command. Execute runs the base step first, then calls Prepare
 * on the LogicShop that Strange injects into the command before it executes.
 */
namespace GalraLio.MyGym.Core.Strange.Commands {
    using GalraLio.MyGym.Data;

    using GalraLio.MyGym.Logic.Shop.Facade;
    using UnityEngine;

    using GalraLio.MyGym.Core.Analytics;
    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.View.UI;
    using View.UI.HUD;

    public class PrepareGameLogicCommand : PrepareBaseLogicCommand {
        [Inject] public LogicShop LogicShop { get; set; }

        public override void Execute() {
            base.Execute();
            LogicShop.Prepare();
        }
    }
}
