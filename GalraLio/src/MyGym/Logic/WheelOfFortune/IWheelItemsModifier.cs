/*
 * Takes the wheel of fortune items and returns a possibly changed list.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.WheelOfFortune;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
	public interface IWheelItemsModifier
	{
		List<WheelItem> Modify(List<WheelItem> items);
	}
}
