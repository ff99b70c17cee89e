/*
 * Supplies wheel of fortune items and accepts modifiers that can change that list.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.WheelOfFortune;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
	public interface IWheelItemsProvider
	{
		List<WheelItem> GetItems();
		void RegisterWheelItemsModifier(IWheelItemsModifier modifier);
	}
}
