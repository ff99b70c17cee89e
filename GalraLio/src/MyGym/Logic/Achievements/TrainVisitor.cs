using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	/// <summary>
	/// Static event with no arguments, raised when a visitor is trained.
	/// </summary>
	public class TrainVisitor : StaticEvent<TrainVisitor.Delegate>
	{
		public delegate void Delegate();
	}
}
