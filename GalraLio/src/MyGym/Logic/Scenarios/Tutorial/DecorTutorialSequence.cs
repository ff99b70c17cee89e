/*
 * Tutorial sequence for buying decor. It is wanted from the decor start level onward, which is
 * derived from the estate type table, and it initialises only when a Club room exists.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using System;
    using System.Linq;
    using GalraLio.MyGym.Core.Utils;
    using GalraLio.MyGym.Data;
    using GalraLio.MyGym.Data.Estate;
    using GalraLio.MyGym.Data.Estate.Skips;
    using GalraLio.MyGym.Data.Room;
    using GalraLio.MyGym.Logic.Common.Results;
    using GalraLio.MyGym.Logic.PlayerProfile;
    using GalraLio.MyGym.Logic.Rooms;

    public class DecorTutorialSequence:TutorialSequence
    {
        /// <summary>
        /// Lowest level requirement among Decor-subtype estate types, never below 8. Non-decor
        /// entries map to int.MaxValue so they never win the Min. For example, decor requirements
        /// of 6 and 10 give a Min of 6, and Max(8, 6) returns 8. With no decor entries the result
        /// is int.MaxValue, so IsNeeded stays false.
        /// </summary>
        private int DecorStartLevel
        {
            get
            {
                return Math.Max(8,  DataTables.instance.estateTypes.Min(d => d.Value.itemType != EstateType.Subtype.Decor? int.MaxValue : d.Value.levelRequirement));
            }
        }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }

        public override bool IsNeeded
        {
            get
            {
                // The check is inclusive, so the sequence stays wanted at every level from the
                // start level upward.
                return PlayerProfile.level >= DecorStartLevel;
            }
        }

        public override string Id
        {
            get
            {
                return "TutorBuyDecorQuest";
            }
        }

        public override bool Init()
        {
            // Init fails when no Club room name is found.
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }
    }
}
