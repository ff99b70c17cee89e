namespace GalraLio.MyGym.Core.Strange.Commands {
    using GalraLio.MyGym.Logic.Financial.ExternalSources.Producers;
    using GalraLio.MyGym.Logic.Financial.ExternalSources.Producers.Orders;
    using strange.extensions.command.impl;
    using GalraLio.MyGym.Logic.Personnel.Facade;
    using GalraLio.MyGym.Logic.SportEquipment;
    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Logic.Financial.External;
    using GalraLio.MyGym.Logic.Financial.ExternalSources.Producers.Decors;
    using GalraLio.MyGym.Core.Strange;
    using GalraLio.MyGym.Data.Interfaces;
    using GalraLio.MyGym.Logic.Financial.Transactions;
    using GalraLio.MyGym.Logic.SportEquipment.Interfaces;

    /// <summary>
    /// Base preparation step for game logic; Execute does nothing here, so subclasses calling
    /// base.Execute stay correct if steps are added.
    /// </summary>
    public class PrepareBaseLogicCommand : Command {
        public override void Execute() {
        }
    }
}
