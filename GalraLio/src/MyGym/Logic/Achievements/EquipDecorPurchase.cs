/*
 * StaticEvent type whose listeners receive the EstateType of a decor purchase.
 */
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	public class EquipDecorPurchase : StaticEvent<EquipDecorPurchase.Delegate, EstateType>
	{
		public delegate void Delegate( EstateType estateType );
	}
}
