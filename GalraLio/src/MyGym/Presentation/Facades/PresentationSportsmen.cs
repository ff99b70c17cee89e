/*
 * Drives the sportsmen list window and the HUD sportsmen counter from the LogicSportsmen facade.
 * UpdateView writes one view item per sportsman-type group returned by logic.GetSportsmenTypes.
 * Clicking an item cycles through the sportsmen of that type and moves the camera to each in turn,
 * keeping lastSelectedType and selectionCounter between clicks. Room activation, character death
 * and characters leaving a room refresh the HUD count, and the list as well when it is visible.
 * Capacity expansion first transitions to the sport club room and opens the buy window only if
 * that transition succeeds. The provider and static event handlers added in Start are removed in
 * OnDestroy.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sportsmen")]
    public class PresentationSportsmen : BasePresenter<PresentationSportsmen, LogicSportsmen>
    {
        /// <summary>
        /// Together with selectionCounter, this lets repeated clicks on the same type advance
        /// through its sportsmen; clicking a different type restarts from 0.
        /// </summary>
        private SportsmanType lastSelectedType;
        private int selectionCounter = 0;

        public override void Subscribe(LogicSportsmen logic)
        {
            base.Subscribe(logic);
            // The HUD sport club button moves the camera to the club room through
            // OnButtonSportClubClick.
            gui.hud.Get<View.UI.HUD.Elements.Buttons.SportClubHudButton>().Clicked += OnButtonSportClubClick;
        }

        private CameraController camControl;

        protected override void Awake()
        {
            base.Awake();

            // Cached once and used when focusing a selected sportsman; OnButtonSportClubClick uses
            // CameraController.instance instead.
            camControl = Camera.main.GetComponent<CameraController>();
        }

        protected override void Start()
        {
            base.Start();
            var genericView = gui.sportsmen.genericView;

            genericView.SetButtonCallback("btnIncCapacity", ShowExpandMembersLimit);
            genericView.SetButtonCallback("btnSell", gui.sportsmenAgency.Show);

            // These use plain assignment, so they replace any callback set earlier on the view
            // instead of adding to it.
            gui.sportsmen.OnUpdateContentOnShow_Callback = UpdateView;
            gui.sportsmen.OnHide_Callback = OnHide;
            gui.sportsmen.OnItemSelected_Callback = OnItemSelected;

            clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivated;
            clubInteractionProvider.onRoomActivatedEvent += OnRoomActivated;

            StaticEvent<Logic.Persons.Events.CharacterDeathEvent.Delegate, int>.Event += OnCharacterDeathEvent;
            StaticEvent<CharacterLeavingRoomEvent.Delegate, Logic.Persons.Person, bool>.Event += OnCharacterLeavingRoomEvent;
         }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivated;
            clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivated;

            StaticEvent<Logic.Persons.Events.CharacterDeathEvent.Delegate, int>.Event -= OnCharacterDeathEvent;
            StaticEvent<CharacterLeavingRoomEvent.Delegate, Logic.Persons.Person, bool>.Event -= OnCharacterLeavingRoomEvent;
        }

        private void OnCharacterDeathEvent(int id)
        {
            // Ids that are not sportsmen are ignored; the list is rebuilt only while visible, but
            // the HUD count is always updated.
            if (logic.IsSportsmensId(id))
            {
                if (gui.sportsmen.isVisible)
                    UpdateView();

                UpdateHUD();
            }
        }

        private void OnCharacterLeavingRoomEvent(Logic.Persons.Person person, bool kicked)
        {
            if (logic.IsSportsmensId(person.id))
            {
                if (gui.sportsmen.isVisible)
                    UpdateView();

                UpdateHUD();
            }
        }

        public void UpdateView()
        {
            var sportsmenTypes = logic.GetSportsmenTypes(true);
            // Resized before indexing items, so viewItems[idx] exists for every group.
            gui.sportsmen.UpdateItemsCount(sportsmenTypes.Count);

            var viewItems = gui.sportsmen.items;

            int idx = 0;
            foreach (var type in sportsmenTypes)
            {
                SportsmenViewItem viewItem = viewItems[idx];
                viewItem.idx = idx;

                // A group in training shows its count inside a grey rich-text color tag; for
                // example, count 3 shows as plain "x3" otherwise.
                var countText = !type.isTraining ? "x{0}" : "<color=#333333FF>x{0}</color>";
                viewItem.text = string.Format(countText, type.count);

                viewItem.sportType = type.sportsmanType;
                viewItem.showTimeIcon = type.isTraining;

                idx++;
            }

            gui.sportsmen.sportsmenCount = logic.countRatio;

            var genericView = gui.sportsmen.genericView;
            genericView.GetComponent<Button>("btnSell").interactable = logic.isSportAgencyEnabled;
        }

        private void OnHide()
        {

        }

        private void OnItemSelected(SportsmenViewItem item)
        {
            //Find selected sportsmen type by view index and select next sportsmen of this type by logic facade
            if (item == null) return;

            var sportsmenTypes = logic.GetSportsmenTypes(true);
            // Guards against an index from a stale view, where the group list has shrunk since the
            // last UpdateView.
            if (item.idx < 0 || item.idx >= sportsmenTypes.Count) return;

            var info = sportsmenTypes[item.idx];
            var sportsmanType = info.sportsmanType;

            if (lastSelectedType != sportsmanType)
                selectionCounter = 0;

            // The logic takes the current counter and returns the next one. With a group count of
            // 3, a returned 3 is reset to 0, so the next click starts from the first sportsman
            // again.
            selectionCounter = logic.SelectNextSportsman(sportsmanType, selectionCounter, item.isTraining);

            if (selectionCounter >= sportsmenTypes[item.idx].count)
                selectionCounter = 0;

            // The camera moves only when the selected character has an actor; otherwise the
            // selection still advances.
            var avatar = characterInteractionProvider.GetCharacterActor(logic.selectedCharacter);

            if (avatar != null)
            {
                // The offset computed for the HUD's right focus anchor is added to the avatar
                // position, so the camera target is shifted by that amount instead of using the
                // avatar position alone.
                var worldOffset = camControl.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointRight025.anchorMin);
                camControl.AutoMoveTo(avatar.position.x + worldOffset.x, avatar.position.z + worldOffset.z);
            }

            lastSelectedType = sportsmanType;
        }

        public void UpdateHUD()
        {
            gui.hud.sportsmenCount = logic.countRatio;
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
            // If the logic reports no expansion is available, the request is logged as an error
            // and nothing opens.
            if (!logic.CanExpand())
            {
                Debug.LogError(GetType().Name + " : upgrade not available");
                return;
            }

            // The transition's completion flag is passed to ExpandMembersLimitShowView, which
            // opens the buy window only on true.
            clubInteractionProvider.TransitionToRoomRequest(clubInteractionProvider.GetRoomOfType(RoomType.SportClub).roomName, ExpandMembersLimitShowView);
        }

        private void ExpandMembersLimitShowView(bool onSuccess)
        {
            if (onSuccess)
            {
                // BuyWithResources receives the expansion cost and logic.BuyNextExpand as the
                // purchase action; the lines after it fill the header and texts from Loc keys and
                // the next capacity.
                var view = PresentationBuyHelper.BuyWithResources(gui, playerProfileInteractionProvider, logic.expandCost, logic.BuyNextExpand);
                view.header = Loc.Get("benchExpandHeader");

                var viewAssist = view.IsolateHeader("expandSportsmenLimit");
                viewAssist.SetText("newSize", logic.nextCapacity.ToString());
                viewAssist.SetText("sportsmansDescription", Loc.Get("benchExpandIncreaseCap"));

                view.actionButtonPrefixText = Loc.Get("idUpgrade");
            }
        }

        public void HideExpandWindow()
        {
            gui.buyWithResources.Hide();
        }

        public void WarnSportRoomFull()
        {
            gui.confirmWnd.OnCannotAddSportsmen("idKick");
            // Confirm opens the expansion flow; cancel hides the dialog and kicks the currently
            // selected character, if one is selected.
            gui.confirmWnd.OnConfirm = ShowExpandMembersLimit;
            gui.confirmWnd.OnCancel = () =>
            {
                gui.confirmWnd.Hide();

                if (characterInteractionProvider.selectedCharacterId != PersonData.InvalidId)
                    characterInteractionProvider.KickVisitor(characterInteractionProvider.selectedCharacterId);
            };
        }

        private bool IsSportClubButtonVisible()
        {
            // True only when the sport club unlock is available and no character is selected.
            return logic.IsSportClubUnlockAvailable() && characterInteractionProvider.selectedCharacterId == PersonData.InvalidId;
        }

        private void OnButtonSportClubClick()
        {
            // Clicks during a camera auto-move are ignored, so moves and room transitions do not
            // stack.
            if (CameraController.instance.isAutoMove) return;

            var tRoom = clubInteractionProvider.GetRoomOfType(RoomType.SportClub);

            var homeFocus = tRoom.homeFocusPosition;
            CameraController.instance.AutoMoveTo(homeFocus.x, homeFocus.z, v =>
            {
                // The callback receives whether the camera move finished, and the room transition
                // starts only when it did.
                if (v) tRoom.StartTransitionToRoom();
            });
        }
    }
}
