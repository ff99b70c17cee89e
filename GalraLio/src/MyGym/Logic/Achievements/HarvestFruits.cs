/*
 * StaticEvent type whose listeners receive a fruit id and a harvested count.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	public class HarvestFruits : StaticEvent<HarvestFruits.Delegate, int, int>
	{
		public delegate void Delegate(int id, int count);
	}
}
