/*
 * Resource wheel creator that rewards a random fruit from the juice bar's available fruits.
 */
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class FruitItemCreator : ResourceWheelItemCreator
    {
        [Inject]
        public LogicJuiceBar JuiceBar { get; set; }

        /// <summary>
        /// False when no fruits are available, so the factory returns its default item instead of
        /// calling RandomFrom on an empty list.
        /// </summary>
        public override bool CanCreate => this.JuiceBar.availableFruits.Any();

        protected override ResourceType ResourceType => RandomFrom(this.JuiceBar.availableFruits);

        protected override WheelItemType ItemType => WheelItemType.Fruit;
    }
}
