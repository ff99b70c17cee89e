/*
 * Feature-locked view that reports the sport club locked window type.
 */
namespace GalraLio.MyGym.View.UI
{
	public class SportClubLockedView : FeatureLockedView
	{
		public override WindowType Type
		{
			get { return new WindowTypes.SportClubLocked(); }
		}
	}
}
