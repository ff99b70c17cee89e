/*
 * Fruit slots reward a fruit that RandomFrom picks from the juice bar's available fruits.
 * CanCreate reports false while no fruits are available.
 */
using System.Linq;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class FruitItemCreator : ResourceWheelItemCreator
    {
        [Inject] public LogicJuiceBar JuiceBar { get; set; }
        public override bool CanCreate => JuiceBar.availableFruits.Any();

        protected override StorableType ResourceType => RandomFrom(JuiceBar.availableFruits);

        protected override WheelItemType ItemType => WheelItemType.Fruit;
    }
}
