/*
 * Plays a short celebration when the sport club room reaches expand stage 1. Init finds the sport
 * club room name, fails if there is none, and subscribes to room unlock completion. When that room
 * unlocks while the sequence is idle, the tutorial logic is asked to start needed sequences, and
 * at that point IsNeeded is checked. The first step locks the camera and flies it to the matching
 * room view, waiting on a private event raised by the camera callback. The second step shows a
 * message after a one-second delay and, when it finishes, unlocks the camera and hides the rect.
 */
using System.Linq;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using static GalraLio.MyGym.Data.Loc;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
   public class TutorSequenceSportClubOpen : TutorSequenceBase
   {
      public override string ID => "TutorSequenceSportClubOpen";
      public override bool IsNeeded => RoomManager.GetRoomExpandStage(sportClubRoomName) == 1;
      public override bool IsRepeatable => false;
      public override bool NeedBlockGameSave => false;
      public override bool NeedBlockHUD => true;

      // injection --------------------------------------------------------------------------------
      [Inject]
      public IRoomManager RoomManager { get; set; }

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

         RoomManager.onRoomUnlockComplete += OnRoomUnlock;
         return true;
      }

      public override void OnDestroy()
      {
         base.OnDestroy();
         // Removes the unlock handler that Init added.
         RoomManager.onRoomUnlockComplete -= OnRoomUnlock;
      }

      public override void Start()
      {
         AddStep()
            .DebugName("Camera go")
            .MoveCamera(() => Object.FindObjectsOfType<RoomView>()
               .First(roomView => roomView.roomName == sportClubRoomName).GetComponent<IWorldPositionProvider>(), true,
                        result => { cameraMovementComplete.Invoke();})
            .Do(() =>
            {
               Presenter.LockCamera(true);
               Presenter.ShowBlockRect(false);
            })
            .Until(cameraMovementComplete);

         AddStep()
            .DebugName("Pow! & message step")
            .Delay(1f)
            .ShowTutorialMessage(Get("sportClubOpenedHeader"), Get("sportClubOpenedMessage"), null, true)
            .DoAtFinish(() =>
            {
               Presenter.LockCamera(false);
               Presenter.HideRect();
            });
         base.Start();
      }

      private void OnRoomUnlock(string roomName)
      {
         // The IsRunning check keeps an unlock that happens during a running sequence from
         // requesting another start.
         if (roomName == sportClubRoomName && !IsRunning)
            Logic.StartNeededSequences();
      }
   }
}
