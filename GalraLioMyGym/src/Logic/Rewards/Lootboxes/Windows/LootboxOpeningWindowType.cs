/*
 * Empty marker type returned as the lootbox opening window's Type.
 */
using GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows
{
	public class LootboxOpeningWindowType : WindowType
	{
	}
}
