/*
 * Points the player at the sports agency once their level reaches the agency start level from the
 * balance data and the sport club room has been expanded at least once. Init resolves the sport
 * club room name and refuses to initialise when no such room exists. Start queues a single step:
 * it moves the camera to the scene object named SportAgency, highlights it with a message and an
 * arrow, and waits for the agency window to show. The sequence blocks saving and the HUD and does
 * not repeat.
 */
using static GalraLio.MyGym.Data.Loc;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
   public class TutorSequenceSportAgencyQuest : TutorSequenceBase
   {
      private string sportClubRoomName;

      public override string ID => "TutorSportAgencyQuest";
      public override bool IsNeeded => PlayerProfile.level >= sportAgencyStartLevel && RoomManager.GetRoomExpandStage(sportClubRoomName) > 0;
      public override bool NeedBlockGameSave => true;
      public override bool NeedBlockHUD => true;
      public override bool IsRepeatable => false;

      // injection --------------------------------------------------------------------------------
      [Inject]
      public IPlayerProfileManager PlayerProfile { get; set; }
      [Inject]
      public IRoomManager RoomManager { get; set; }

      // properties -------------------------------------------------------------------------------
      private int sportAgencyStartLevel => Data.DataTables.instance.balanceData.Agency.startLevel;

      // public -----------------------------------------------------------------------------------
      public override bool Init()
      {
         if (!base.Init())
            return false;

         // IsNeeded needs this name to query the expand stage, so a game with no sport club room
         // never gets an initialised sequence.
         sportClubRoomName = RoomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub);
         if(sportClubRoomName == null)
            return false;

         return true;
      }

      public override void Start()
      {
         AddStep()
            .DebugName("Show agency")
            .MoveCamera(() => GameObject.Find("SportAgency").GetComponent<IWorldPositionProvider>())
            .ShowRect(() => GameObject.Find("SportAgency").GetComponent<IWorldPositionProvider>(), new Vector2(380f, 390f),
                      new Vector2(-200f, 50f))
            .ShowTutorialMessage(Get("sportAgenctTutorialShowMessage"))
            .ShowOverheadArrowAt(() => GameObject.Find("SportAgency").GetComponent<IWorldPositionProvider>(),
                                 Vector3.zero, new Vector3(0f, 0f, -90f))
            .Until(Presenter.gui.sportsmenAgency.OnShowHandler);

         base.Start();
      }
   }
}
