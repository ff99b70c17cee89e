/*
 * Contravariant contract that turns any IHasAmount value into a display string.
 */
namespace GalraLio.MyGym.View.UI.Windows {

	using MyGym.Data.PlayerProfile;
	public interface IAmountFormatter<in T> where T : IHasAmount {
		string Format(T thingToFormat);
	}
}
