/*
 * Only exposes an injected LogicAdvertisements instance through its Shop property.
 */
using GalraLio.MyGym.Data.Shop;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
	public class LogicSanta
	{
		public LogicSanta() {
		}
		
		[Inject] public LogicAdvertisements Shop { get; set; }
	}
}
