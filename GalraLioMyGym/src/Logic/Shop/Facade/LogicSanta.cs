/*
 * Holds only an injected LogicAdvertisements reference named Shop.
 */
namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public class LogicSanta
    {
        [Inject]
        public LogicAdvertisements Shop { get; set; }
    }
}
