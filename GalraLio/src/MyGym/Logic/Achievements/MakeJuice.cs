using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	/// <summary>
	/// Static event raised with the id passed for juice making.
	/// </summary>
	public class MakeJuice : StaticEvent<MakeJuice.Delegate, int>
	{
		public delegate void Delegate(int id);
	}
}
