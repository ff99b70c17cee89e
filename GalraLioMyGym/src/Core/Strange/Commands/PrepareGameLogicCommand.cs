/*
 * Runs the empty base preparation, then calls Prepare on the injected in-app purchases processor,
 * in that order and synchronously.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Shop.Facade;

namespace GalraLio.MyGym.Core.Strange.Commands
{
    public class PrepareGameLogicCommand : PrepareBaseLogicCommand
    {
        [Inject]
        public InAppPurchasesProcessor InAppPurchasesProcessor { get; set; }

        public override void Execute()
        {
            base.Execute();
            InAppPurchasesProcessor.Prepare();
        }
    }
}
