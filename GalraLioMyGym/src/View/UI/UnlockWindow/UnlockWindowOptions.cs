/*
 * Carries what the unlock window shows: the view data to display, and an async callback that
 * receives the room when the unlock button is clicked.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.UnlockWindow
{
	public class UnlockWindowOptions : IWindowOptions
	{

		public GymUnlockViewData GymUnlockViewData { get; set; }
		public Func<RoomType, Task<bool>> OnUnlockPressed { get; set; }
	}
}
