/*
 * Announces that the sport club can be unlocked once its expand stage is 0 and the player level
 * has reached the level needed for its next expand. Init fails when there is no sport club room or
 * it is already expanded. Start queues three steps. The first disables selection, locks the camera
 * and flies it to the sport club room view. The second shows an announcement after one second. The
 * third opens the unlock window and waits for it to hide. Selection modes are restored when that
 * window closes, and CompleteSequence unlocks the camera.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using static GalraLio.MyGym.Data.Loc;


namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
   public class TutorSequenceSportClubUnlock : TutorSequenceBase
   {
      public override string ID => "TutorSequenceSportClubUnlock";
      public override bool IsNeeded => RoomManager.GetRoomExpandStage(sportClubRoomName) == 0 &&
                                       !(PlayerProfile.level < RoomManager.GetNextExpandUnlockLevel(sportClubRoomName));
      public override bool IsRepeatable => false;
      public override bool NeedBlockGameSave => false;
      public override bool NeedBlockHUD => true;

      // injection --------------------------------------------------------------------------------
      [Inject]
      public IPlayerProfileManager PlayerProfile { get; set; }
      [Inject]
      public IRoomManager RoomManager { get; set; }
      [Inject]
      public IPersonManager PersonManager { get; set; }
      [Inject]
      public IEquipmentManager EquipmentManager { get; set; }

      // fields -----------------------------------------------------------------------------------
      private UnityEvent cameraMovementComplete = new UnityEvent();
      private string sportClubRoomName;

      // public -----------------------------------------------------------------------------------
      public override bool Init()
      {
         if (!base.Init())
            return false;

         sportClubRoomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);
         if (sportClubRoomName == null)
            return false;

         // A club already past stage 0 is never offered here.
         if (RoomManager.GetRoomExpandStage(sportClubRoomName) > 0)
            return false;

         return true;
      }

      public override void Start()
      {
         AddStep()
            .DebugName("camera go")
            .Do(() =>
            {
               // Character and equipment selection stay off from this point until the unlock
               // window hides in the last step.
               PersonManager.SetCharactersSelectionMode(false);
               EquipmentManager.SetEquipmentSelectionMode(false);
               Presenter.LockCamera(true);
               Presenter.ShowBlockRect(false);
            })
            .RotateCamera(() => 0f)
            .ZoomCamera(() => 0.8f)
            .MoveCamera(() => Object.FindObjectsOfType<RoomView>()
               .First(roomView => roomView.roomConductor.RoomSetupDataInfo.roomType
                                  == RoomType.SportClub).GetComponent<IWorldPositionProvider>(), true,
                        result => { cameraMovementComplete.Invoke(); })
            .Until(cameraMovementComplete);

         AddStep()
            .DebugName("show message")
            .Delay(1f)
            .ShowTutorialMessage(Get("sportClubAvailableHeader"), Get("sportClubAvailableText"), null, true);

         AddStep()
            .DebugName("show window")
            .Do(() =>
            {
               Presenter.HideRect();
               // The room name is resolved again. It builds the message key, so a name of X gives
               // the key "unlockXAvailableMessage", and it also supplies the room name and the
               // expand cost passed to the window.
               var roomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);
               Object.FindObjectOfType<PresentationClubGame>().ShowGymUnlockMessage(Get("unlockSportClubHeader"),
                  Get($"unlock{roomName}AvailableMessage"), RoomManager.GetRoomNameOfType(RoomType.SportClub),
                  RoomManager.GetExpandCost(RoomManager.GetRoomNameOfType(RoomType.SportClub)));
            })
            .Until(Presenter.gui.gymUnlock.OnHideHandler)
            .DoAtFinish(() =>
            {
               PersonManager.SetCharactersSelectionMode(true);
               EquipmentManager.SetEquipmentSelectionMode(true);
               // Sent each time the unlock window hides, after selection has been restored.
               Analytics.GameEvent("SportClub_Unlock");
            });

         base.Start();
      }

      protected override void CompleteSequence()
      {
         // The camera was locked in the first step, and it is unlocked whenever the sequence
         // completes through this method.
         Presenter.LockCamera(false);
         base.CompleteSequence();
      }
   }
}
