/*
 * Club facade that adds a room transition check and a single back button action on top of the base
 * club. Start runs the base start first, then hooks the check into each room in rooms and
 * registers a one-time back button handler that hides the whole HUD and dispatches the switch-back
 * signal. OnDestroy removes the same check from each room. A transition is allowed for any room
 * with an expand stage above zero, for rooms that are not sport clubs, and for sport clubs only
 * once the player's level reaches the next expand unlock level.
 */
namespace GalraLio.MyGym.Presentation.Facades
{
    using Data.Room;
    using GalraLio.MyGym.Core.Strange.Signals;
    using View.Rooms;

    [UnityEngine.DisallowMultipleComponent]
    [UnityEngine.AddComponentMenu("Kingdom/Presentation/Facades/Presentation Club Demo")]
    public class PresentationClubDemo : PresentationClubBase
    {
        [Inject] public BackButtonClicked BackButtonClicked { get; set; }
        [Inject] public SwitchBackToMyGym SwitchBackToMyGym { get; set; }

        protected override void Start()
        {
            base.Start();

            foreach (var room in this.rooms.Values)
            {
                room.transitionToRoomCheckRequest += OnTransitionToRoomCheckRequest;
            }

            // AddOnce drops the listener after its first dispatch, so later clicks do nothing
            // here.
            BackButtonClicked.AddOnce(() =>
            {
                this.gui.hud.ShowAll(false);
                SwitchBackToMyGym.Dispatch();
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            foreach (var room in this.rooms.Values)
            {
                room.transitionToRoomCheckRequest -= OnTransitionToRoomCheckRequest;
            }
        }

        /// <summary>
        /// Returns false for names not found in rooms.
        /// </summary>
        private bool OnTransitionToRoomCheckRequest(string roomName)
        {
            if (this.logic.GetRoomExpandStage(roomName) > 0)
            {
                return true;
            }

            IRoomView roomView;

            if (this.rooms.TryGetValue(roomName, out roomView))
            {
                if (roomView.roomConductor.roomSetupDataInfo.roomType == RoomType.SportClub)
                {
                    var level = this.logic.GetNextExpandUnlockLevel(roomName);

                    // A negative unlock level means there is no next expand level to reach, so the
                    // room stays closed.
                    if (level < 0)
                    {
                        return false;
                    }

                    // For example, with an unlock level of 5, a player at level 4 is refused and a
                    // player at level 5 is let in.
                    return this.playerProfileInteractionProvider.level >= level;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }
    }
}
