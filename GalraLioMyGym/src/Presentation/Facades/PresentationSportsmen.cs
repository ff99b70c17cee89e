/*
 * Unity presenter for the sportsmen list and the HUD sportsmen counter, driven by LogicSportsmen.
 * Start wires the list window callbacks and subscribes to room and character events, and OnDestroy
 * removes those same subscriptions. Selecting a list item cycles through sportsmen of that type
 * and centres the camera on the chosen one. The capacity button moves the camera to the sport club
 * room and then opens a purchase window for the next expansion.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using UnityEngine;
using UnityEngine.UI;
using PersonData = GalraLio.MyGym.Data.Person.PersonData;

namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sportsmen")]
    public class PresentationSportsmen : BasePresenter<PresentationSportsmen, LogicSportsmen>
    {
        public override void Subscribe(LogicSportsmen logic)
        {
            base.Subscribe(logic);
            gui.hud.Get<SportClubHudButton>().Clicked += OnButtonSportClubClick;
        }

        protected override void Awake()
        {
            base.Awake();
            // Cached from the main camera and used later to centre on a selected sportsman.
            camControl = Camera.main.GetComponent<CameraController>();
        }

        protected override void Start()
        {
            base.Start();

            var genericView = gui.sportsmen.genericView;
            // Generic view buttons are bound by name; the sell button opens the sports agency
            // window.
            genericView.SetButtonCallback("btnIncCapacity", ShowExpandMembersLimit);
            genericView.SetButtonCallback("btnSell", gui.sportsmenAgency.Show);

            gui.sportsmen.OnUpdateContentOnShow_Callback = UpdateView;
            gui.sportsmen.OnHide_Callback = OnHide;
            gui.sportsmen.OnItemSelected_Callback = OnItemSelected;

            clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivated;
            clubInteractionProvider.onRoomActivatedEvent += OnRoomActivated;
            // These events are static, so OnDestroy must remove the handlers or they would keep
            // firing for a destroyed presenter.
            CharacterDeathEvent.Event += OnCharacterDeathEvent;
            CharacterLeavingRoomEvent.Event += OnCharacterLeavingRoomEvent;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivated;
            clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivated;
            CharacterDeathEvent.Event -= OnCharacterDeathEvent;
            CharacterLeavingRoomEvent.Event -= OnCharacterLeavingRoomEvent;
        }

        private void OnCharacterDeathEvent(int id)
        {
            // Reacts only to ids owned by the sportsmen logic. The list is refreshed only while
            // visible, but the HUD counter always is.
            if (logic.IsSportsmensId(id))
            {
                if (gui.sportsmen.isVisible)
                {
                    UpdateView();
                }

                UpdateHUD();
            }
        }

        private void OnCharacterLeavingRoomEvent(Person person, bool kicked)
        {
            if (logic.IsSportsmensId(person.id))
            {
                if (gui.sportsmen.isVisible)
                {
                    UpdateView();
                }

                UpdateHUD();
            }
        }

        public void UpdateView()
        {       
            var sportsmenTypes = logic.GetSportsmenTypes(true);
            if (!logic.CanExpand())
            {
                gui.sportsmen.genericView.SetActive("btnIncCapacity", false);
            }
            
            // Resizes the item list to the number of types so that items[idx] is in range in the
            // loop below.
            gui.sportsmen.UpdateItemsCount(sportsmenTypes.Count);
            var items = gui.sportsmen.items;
            var idx = 0;

            foreach (var type in sportsmenTypes)
            {
                var item = items[idx];
                item.idx = idx;

                // Training types are drawn grey with a time icon: a count of 3 becomes
                // "<color=#333333FF>x3</color>".
                var textPattern = type.isTraining ? "<color=#333333FF>x{0}</color>" : "x{0}";
                item.text = string.Format(textPattern, type.count);
                item.sportType = type.sportsmanType;
                item.showTimeIcon = type.isTraining;
                idx++;
            }

#pragma warning disable 0618
            // Warning 0618 flags use of an obsolete member; it is silenced around countRatio.
            gui.sportsmen.sportsmenCount = logic.countRatio;
#pragma warning restore 0618

            var cell = gui.sportsmen.genericView;
            var logicSportAgency = Binder.GetInstance<LogicSportAgency>();
            // Selling is enabled only when a LogicSportAgency is bound and its feature check
            // returns CanUse; with none bound the button is disabled.
            cell.GetComponent<Button>("btnSell").interactable = logicSportAgency != null ? logicSportAgency.CanUseMyFeature.CanUse : false;
        }

        private void OnHide()
        {

        }

        private void OnItemSelected(SportsmenViewItem item)
        {
            if (item != null)
            {
                var sportsmenTypes = logic.GetSportsmenTypes(true);
                // The list is fetched again here, so the stored index is bounds-checked against
                // the current count.
                if (item.idx >= 0 && item.idx < sportsmenTypes.Count)
                {
                    var sportsmanType = sportsmenTypes[item.idx].sportsmanType;
                    // Switching to another type starts the cycle from 0 again.
                    if (lastSelectedType != sportsmanType)
                        selectionCounter = 0;

                    selectionCounter = logic.SelectNextSportsman(sportsmanType, selectionCounter, item.isTraining);
                    // Wraps the cycle: for a type with count 3, a returned value of 3 becomes 0.
                    if (selectionCounter >= sportsmenTypes[item.idx].count)
                        selectionCounter = 0;
                    
                    var actor = characterInteractionProvider.GetCharacterActorBy(logic.selectedCharacter);
                    if (actor != null)
                    {
                        // Offsets the camera so the actor appears at the HUD's right focus point
                        // instead of the screen centre.
                        var worldOffset = camControl.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointRight025.anchorMin);
                        camControl.CenterCameraOn(actor.position + worldOffset);
                    }
                    
                    lastSelectedType = sportsmanType;
                }
            }
        }

        public void UpdateHUD()
        {
#pragma warning disable 618
            gui.hud.sportsmenCount = logic.countRatio;
#pragma warning restore 618
        }

        public void OnRoomDeactivated(string roomName)
        {
            UpdateHUD();
        }

        public void OnRoomActivated(string roomName)
        {
            UpdateHUD();
        }

        public void ShowExpandMembersLimit()
        {
            // When no expansion is available this only logs an error. Otherwise it requests a
            // transition to the sport club room and opens the purchase window once the transition
            // succeeds.
            if (!logic.CanExpand())
            {
                Debug.LogError("PresentationSportsmen : upgrade not available");
            }
            else
                clubInteractionProvider.TransitionToRoomRequest(clubInteractionProvider.GetRoomOfType(RoomType.SportClub).RoomName, ExpandMembersLimitShowView);
        }

        private void ExpandMembersLimitShowView(bool onSuccess)
        {
            if (!onSuccess)
                return;

            // Builds the purchase window with the expansion cost and BuyNextExpand as its buy
            // action, then fills in the localized texts and the new capacity.
            var buyWithResourcesView = PresentationBuyHelper.BuyWithResources(gui, playerProfileInteractionProvider, logic.expandCost, logic.BuyNextExpand);

            buyWithResourcesView.header = Loc.Get("benchExpandHeader");
            var expandView = buyWithResourcesView.IsolateHeader("expandSportsmenLimit");
            expandView.SetText("newSize", logic.nextCapacity.ToString());
            expandView.SetText("sportsmansDescription", Loc.Get("benchExpandIncreaseCap"));

            buyWithResourcesView.actionButtonPrefixText = Loc.Get("idUpgrade");
        }

        public void HideExpandWindow()
        {
            gui.buyWithResources.Hide();
        }

        public void WarnSportRoomFull()
        {
            gui.confirmWnd.OnCannotAddSportsmen("idKick");
            // Confirm opens the expansion flow. Cancel hides the dialog and kicks the currently
            // selected character if one is selected.
            gui.confirmWnd.OnConfirm = () => ShowExpandMembersLimit();
            gui.confirmWnd.OnCancel = () =>
            {
                gui.confirmWnd.Hide();
                if (characterInteractionProvider.selectedCharacterId != PersonData.InvalidId)
                {
                    characterInteractionProvider.KickVisitor(characterInteractionProvider.selectedCharacterId);
                }
            };
        }

        private void OnButtonSportClubClick()
        {
            // Clicks are ignored while the camera is already auto-moving.
            if (CameraController.instance.IsAutoMoving)
                return;

            var tRoom = clubInteractionProvider.GetRoomOfType(RoomType.SportClub);
            var homeFocus = tRoom.HomeFocusPosition;

            CameraController.instance.CenterCameraOn(homeFocus, v => {
                // The room transition starts only when the centring callback reports true.
                if (v) tRoom.StartTransitionToRoom();
            });
        }

        private CameraController camControl;
        /// <summary>
        /// With these starting values, a first selection of Sportsman_0 begins at counter 0, the
        /// same as any other type.
        /// </summary>
        private SportsmanType lastSelectedType = SportsmanType.Sportsman_0;
        private int selectionCounter = 0;
    }
}
