/*
 * Declares a tutorial needed only while the player is exactly level 4. Init lets it start only
 * when the room manager reports a Club room name.
 */
using LumenWorks.Framework.IO.Csv;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Tutorial;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class FourthLevelExercisesTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public LogicTutorial Tutorial { get; set; }

        /// <summary>
        /// Exact match, so at level 5 or higher this sequence is no longer needed.
        /// </summary>
        public override bool IsNeeded => PlayerProfile.level == 4;
        public override string Id => "FourthLevelExercisesTutorial";

        public override bool Init()
        {
            // A null room name is taken as no Club room, which blocks the sequence.
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }
    }
}
