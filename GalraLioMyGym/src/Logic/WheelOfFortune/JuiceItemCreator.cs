/*
 * Juice slots reward a juice that RandomFrom picks from the juice bar's available juices.
 * CanCreate reports false while no juices are available.
 */
using System.Linq;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class JuiceItemCreator : ResourceWheelItemCreator
    {
        [Inject] public LogicJuiceBar JuiceBar { get; set; }
        
        public override bool CanCreate => JuiceBar.availableJuices.Any();

        protected override StorableType ResourceType => RandomFrom(JuiceBar.availableJuices);

        protected override WheelItemType ItemType => WheelItemType.Juice;
    }
}
