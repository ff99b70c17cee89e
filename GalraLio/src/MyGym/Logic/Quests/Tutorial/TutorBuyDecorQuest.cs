/*
 * Tutorial sequence that guides the player to buy a decoration. Start queues four steps before
 * base.Start: bring the camera to the club room, prompt the player to open the shop preset to the
 * Decor category, wait for the shop to close, then wait until club editing ends. IsNeeded offers
 * the sequence once the player's level reaches the lowest decor level requirement, while no
 * level-up view is showing and the sequence is not already running.
 */
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Quests.Tutorial
{
    public class TutorBuyDecorQuest : TutorSequenceBase
    {
        [Inject]
        public NewItemsCountUpdated NewItemsCountUpdated { get; set; }

        /// <summary>
        /// Invoked by WaitForClubEditingFinished; the final step waits on it.
        /// </summary>
        private readonly UnityEvent isEditingFinished = new UnityEvent();

        public TutorBuyDecorQuest(IGameCore gameCore, PresentationTutorial presenter)
            : base(gameCore, presenter)
        { }

        public override bool IsNeeded
        {
            get
            {
                return 
                    gameCore.playerProfile.level >= decorStartLevel && 
                    !presenter.gui.levelUp.isActiveAndEnabled &&
                    !IsRunning;
            }
        }

        public override bool NeedBlockGameSave
        {
            get { return true; }
        }

        public override bool NeedBlockHUD
        {
            get { return false; }
        }

        public override bool IsRepeat { get { return false; } }

        private int decorStartLevel
        {
            get
            {
                // Non-decor entries count as int.MaxValue so they never win the Min: decor
                // requirements of 5 and 8 give 5; with no decor entry the result is int.MaxValue,
                // and an empty table makes Min throw.
                return DataTables.instance.estateTypes
                    .Min(d => d.Value.itemType == Estate.EstateType.Subtype.Decor ? d.Value.levelRequirement : int.MaxValue);
            }
        }

        public override void Start()
        {
            AddStep()
                .DebugName("Move camera")
                .MoveCamera(() =>
                {
                    IClubInteractionProvider pc = presenter.gameObject.GetComponent<IClubInteractionProvider>();
                    IRoomView clubRoom = pc.GetRoom(gameCore.roomManager.GetRoomNameOfType(Room.RoomType.Club));
                    // When the club is already the active room the selector yields null instead of
                    // the club's transform.
                    if (pc.activeRoom == clubRoom)
                        return null;

                    return clubRoom.roomObject.transform;
                }, true)
            ;

            AddStep()
                .DebugName("open shop")
                .ShowTutorialMessage(Loc.Get("decorationsShowMessage"), true)
                .Do(() =>
                {
                    HudWindowOpener wo = presenter.gui.hud.GetWindowOpener(WindowTypes.XShop);

                    // Presetting the opener's options makes the shop open on the Decor category
                    // when it is tapped during this step.
                    wo.Options = new ShopWindowOptions { Category =
                        ShopItemType.Decor
                    };
                })
                .ShowOverheadArrowAt(() => presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).transform,
                    new Vector3(-100.0f, 200.0f, 0.0f))
                .ShowRect(() => (RectTransform)presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).transform)
                .Until(presenter.gui.xshop.OnShowHandler)
                .DoAtFinish(() =>
                {
                    // Clears the preset once the step ends so it does not stay on the shared HUD
                    // opener.
                    presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).Options = null;
                })
            ;

            AddStep()
                .DebugName("wait for shop closed")
                .Until(presenter.gui.xshop.OnHideHandler)
            ;
            
            AddStep()
                .DebugName("wait for decor installation finished")
                .Do(() =>
                {
                    // gameCore hosts the polling coroutine; the step then waits on
                    // isEditingFinished, and BreakAtStartIf is given a check for the club not
                    // being in editing mode.
                    gameCore.StartCoroutine(WaitForClubEditingFinished(isEditingFinished.Invoke));
                })
                .Until(isEditingFinished)
                .BreakAtStartIf(() => presenter.IsClubInEditingMode() == false, false)
            ;
				
            base.Start();
        }
        
        private System.Collections.IEnumerator WaitForClubEditingFinished(System.Action action)
        {
            // Checked once per frame; action runs a single time, once editing mode is off.
            yield return new WaitUntil(() => presenter.IsClubInEditingMode() == false);
            action();
        }
    }
}
