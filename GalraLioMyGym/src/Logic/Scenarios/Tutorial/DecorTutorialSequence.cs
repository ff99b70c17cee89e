/*
 * Declares the decor-buying tutorial. IsNeeded is constant false, so it never reports itself as
 * needed, and Init allows a start only when a Club room exists.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class DecorTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }


        public override bool IsNeeded => false;
        public override string Id => "TutorBuyDecorQuest";

        /// <summary>
        /// Lowest level requirement among Decor estate types, raised to at least 8. If the lowest
        /// is 6 the value is 8; if it is 10 the value is 10. An empty table throws.
        /// </summary>
        private int DecorStartLevel =>
            System.Math.Max(8, DataTables.instance.estateTypes.Min(d => d.Value.itemType == GalraLio.MyGym.Data.Estate.EstateType.Subtype.Decor ? d.Value.levelRequirement : int.MaxValue));

        public override bool Init()
        {
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }
    }
}
