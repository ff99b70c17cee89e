/*
 * Contract for reading and assigning the LazyImageContainer tied to each RoomType.
 */
namespace GalraLio.MyGym.View.UI.Quests {
	using MyGym.Data.Room;
	using global::View.Actions;

	public interface IUnlockImageProvider {

		LazyImageContainer GetImageFor(RoomType roomType);


		void SetImageFor (RoomType roomType, LazyImageContainer imageContainer);
	}
}
