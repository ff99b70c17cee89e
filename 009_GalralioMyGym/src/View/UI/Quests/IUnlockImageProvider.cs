namespace GalraLio.MyGym.View.UI.Quests {
	using global::View.Actions;
	using Data.Room;

	/// <summary>
	/// Stores and looks up unlock images by room type.
	/// </summary>
	public interface IUnlockImageProvider {

		LazyImageContainer GetImageFor(RoomType roomType);


		void SetImageFor (RoomType roomType, LazyImageContainer imageContainer);
	}
}
