/*
 * Settings for the lootbox opening window: the lootbox view to animate and whether the backdrop
 * fades in.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows
{
	public class LootboxOpeningWindowOptions : IWindowOptions
	{
		public LootboxView View { get; set; }
		
		public bool FadeBackOnStart { get; set; }
	}
}
