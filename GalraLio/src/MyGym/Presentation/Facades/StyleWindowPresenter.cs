/*
 * Fills the style window each time it is shown with three groups of figures from the style window
 * logic: style level with normal points, club size with expand points, and idle decor count with
 * its style. Showing the window also deselects any selected character. The decor button opens the
 * shop on the decor category, and the expand button hides the window and starts expanding the club
 * room.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/Presentation/Facades/Style Window")]
	public class StyleWindowPresenter : BasePresenter<StyleWindowPresenter, StyleWindowLogic>
	{
		private StyleWindowView view
		{
			get { return gui.styleWindow; }
		}

		protected override void Awake()
		{
			base.Awake();

			view.OnShowHandler.AddListener(UpdateView);
			view.OnShowHandler.AddListener(() =>
			{
				// The provider is looked up on this component on each show, and only a valid
				// selected id is deselected.
				var characterInteractionProvider = GetComponent<ICharacterInteractionProvider>();
				if (characterInteractionProvider.selectedCharacterId != PersonData.InvalidId)
				{
					characterInteractionProvider.DeselectCharacter(characterInteractionProvider.selectedCharacterId);
				}
			});

			view.onBuyDecorPress += ShowDecor;

			view.onGymExpandPress += ShowExpand;
		}

		private void UpdateView()
		{
			//StylePoints
			var roomName = logic.GetClubRoomName();
			var roomCapacity = logic.GetRoomCapacity();
			var totalPoints = roomCapacity.GetTotalStylePoints(roomName);
			var normalPoints = roomCapacity.GetNormalStylePoints(roomName);
			var normalPointsMax = roomCapacity.GetNormalStylePointsMax(roomName);
			// The level is derived from total points, while the view shows normal points against
			// their maximum.
			var level = roomCapacity.GetStyleLevel(totalPoints);
			view.SetStyleLevelData(level, normalPoints, normalPointsMax);

			//Gym Expand
			var clubSize = logic.GetClubSize();
			var expandPoints = logic.GetGymSizeStylePoints();
			view.SetStyleExpandData(clubSize, expandPoints);

			//Decor
			var decorsCount = logic.GetDecorsCount();
			var decorPoints = logic.GetDecorsStyle();
			view.SetDecorStylePoints(decorsCount, decorPoints);
		}

		private void ShowDecor()
		{
			var windowOptions = new ShopWindowOptions();
			windowOptions.Category = ShopItemType.Decor;
			WindowWithOptionsRequestSignal.Dispatch(new View.UI.WindowTypes.XShop(), windowOptions);
		}

		private void ShowExpand()
		{
			// Hides the window first, then starts the expand on the club room found through the
			// club interaction provider on this component.
			view.Hide();
			var clubInteractionProvider = GetComponent<IClubInteractionProvider>();
			clubInteractionProvider.GetRoomOfType(RoomType.Club).StartExpand();
		}
	}
}
