namespace GalraLio.MyGym.Core.Strange.Commands {
    using GalraLio.MyGym.Data;
    using Financial;
    using Logic.Financial;

    using Logic.Logs;
    using GalraLio.MyGym.Logic.CyclicProcesses;
    using GalraLio.MyGym.Logic.Estate.Data;
    using GalraLio.MyGym.Logic.Interfaces;
    using GalraLio.MyGym.Logic.Shop.Facade;
    using UnityEngine;

    using View.Renderers;
    using Logic.CyclicProcesses.Cycles;
    using Logic.Financial.External;
    using GalraLio.MyGym.Core.Analytics;
    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Data.States;
    using GalraLio.MyGym.View.UI;
    using GalraLio.Common;
    using View.UI.HUD;

    /// <summary>
    /// Extends the base preparation by getting the injected shop ready.
    /// </summary>
    public class PrepareGameLogicCommand : PrepareBaseLogicCommand {
        [Inject] public LogicShop LogicShop { get; set; }

        public override void Execute() {
            // Base steps run first, so the shop is prepared after any shared setup.
            base.Execute();
            LogicShop.Prepare();
        }
    }
}
