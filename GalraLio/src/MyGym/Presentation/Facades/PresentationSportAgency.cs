/*
 * Presenter that connects the sport agency logic to its window and to an overhead icon above the
 * agency building. Start wires the view callbacks and the global sportsman events, and OnDestroy
 * hides the window and removes those event handlers. The window has two tabs: one lists owned
 * sportsman types and sell slots, the other shows buy slots. UpdateView redraws whichever tab is
 * active and runs after each selection, purchase, buy timer expiry or relevant event. Opening the
 * window always goes through OnShowByCityClick, which checks edit mode, tutorials and the
 * feature's unlock state first.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI;
using static GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{

    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sport Agency")]
    public class PresentationSportAgency : BasePresenter<PresentationSportAgency, LogicSportAgency>
    {
        /// <summary>
        /// Tag Start uses to find the agency building in the scene.
        /// </summary>
        public static readonly string sportAgencyTag = "SportAgency";
        /// <summary>
        /// Name of the building's child transform whose position anchors the overhead icon.
        /// </summary>
        private static readonly string iconAttachmentObjectName = "icon_attachment";

        /// <summary>
        /// For overhead icon
        /// </summary>
        public Holder overheadIcon;

        #region Private fields

        /// <summary>
        /// Assigned in Start from gui.sportsmenAgency; every method that touches it assumes Start
        /// has already run.
        /// </summary>
        private SportsmenAgencyView view;

        #endregion


        /// <summary>
        /// Both logic events lead to UpdateOverheadUI, so the icon's visibility follows room size
        /// and level changes.
        /// </summary>
        public override void Subscribe(LogicSportAgency logicAgency)
        {
			base.Subscribe(logicAgency);

			logic.onRoomSizeUpdated += OnRoomUpdated;
			logic.onLevelUp += OnLevelUp;
        }

        protected override void Start()
        {
			base.Start();
            // Setup Overhead UI Icon
            if (overheadIcon != null)
            {
                // The icon is created only when the holder, the tagged building and its attachment
                // child all exist. A missing building or child leaves no icon and logs nothing;
                // only a missing holder is logged.
                var sportAgencyBuildingGameObject = GameObject.FindGameObjectWithTag(sportAgencyTag);
                if (sportAgencyBuildingGameObject != null)
                {
                    var attachmentTransform = sportAgencyBuildingGameObject.transform.Find(iconAttachmentObjectName);
                    if (attachmentTransform != null)
                    {
                        // Create overhead UI Icon
                        overheadIcon.Instantiate(this, true);

                        // Handle clicks
                        overheadIcon.instance.onClick.AddListener(OnOverheadUIClick);

                        // Set overhead UI Icon position
                        overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(attachmentTransform.position, true);

                        // Setup overhead UI Icon
                        var data = new OverheadUIDataBuildings
                                   {
                                       state = OverheadUIDataBuildings.State.SportAgency
                                   };
                        data.ApplyData(overheadIcon.instance);
                    }
                }
            }
            else
            {
                Debug.LogWarningFormat("{0}: Missing Overhead UI Icon prefab.", GetType().Name);
            }

            // sports man agency
            view = gui.sportsmenAgency;
            // Content is rebuilt every time the window is shown and on every tab switch.
            view.OnUpdateContentOnShow_Callback = UpdateView;
			view.OnItemSelected_Callback = OnSportsmanSelected;
			view.onTabSwitchedCallback += (a) =>
				{
				    UpdateView();
				};
			view.onShowByCityClick += OnShowByCityClick;
			// The view's timer tick drives UpdateTimer, which also refreshes buy slots once their
			// timer expires.
			view.updateTimer += UpdateTimer;

			// Hiding the window clears the selection and has the logic clean up its sell slots.
			view.OnHide_Callback += DropSelection;

			// These are static events, so the handlers outlive this object unless OnDestroy
			// removes them, which it does.
			SportsmanTypeChangedEvent.Event += SportsmanTypeChangedEventOnEvent;
            CharacterBirthEvent.Event += CharacterBirthEventOnEvent;

            // Sets the icon's initial visibility from the current unlock state.
            UpdateOverheadUI();
        }

        protected override void OnDestroy()
        {
            if (view.isVisible)
            {
                view.Hide();
            }

            SportsmanTypeChangedEvent.Event -= SportsmanTypeChangedEventOnEvent;
            CharacterBirthEvent.Event -= CharacterBirthEventOnEvent;

            base.OnDestroy();
        }

        /// <summary>
        /// Clears the view's selected item and asks the logic to clean up its sell slots; runs on
        /// hide and each time the buy tab is drawn.
        /// </summary>
        public void DropSelection()
        {
			view.SetSelectedItem(null,  false);
            logic.CleanUpSellSlots();
        }

		private void CharacterBirthEventOnEvent(Person person, bool restored, CharacterDestination destination)
		{
			// Characters with restored set to true are skipped, so only newly born sportsmen
			// redraw the open window.
			if (view.isVisible && person is PersonSportsman && restored == false)
			{
				UpdateView();
			}
		}

		private void SportsmanTypeChangedEventOnEvent(PersonSportsman personSportsman,
			SportsmanType sportsmanType)
		{
			if (view.isVisible)
			{
				UpdateView();
			}
		}

		private void OnRoomUpdated(string roomName, RoomData roomData, IRoomSetupDataInfo roomSetupData)
		{
			// Only sport club room updates refresh the icon; updates to other rooms are ignored.
			if (roomSetupData.roomType == RoomType.SportClub)
			{
				UpdateOverheadUI();
			}
		}

		private void OnLevelUp(int level)
		{
			UpdateOverheadUI();
		}

        private void UpdateTimer()
		{
		    // Shows the remaining buy slot refresh time on every tick.
		    view.textTime = PrintHelper.GetTimeString(logic.timerBuySlots.timeSpan);
             
		    // Zero or negative remaining seconds regenerates the buy slots and redraws the window.
		    if (logic.timerBuySlots.secondsToFinish <= 0)
		    {
		        logic.RefreshBuySlots();
		        UpdateView();
		    }
		}

		/// <summary>
		/// OnClick callback for corresponding ui button
		/// </summary>
		public void OnShowByCityClick()
		{
            // Does nothing while the club is in edit mode, or while a tutorial other than the
            // sport agency one is running.
            if (logic.isClubInEditMode) return;

		    if (!logic.isSportAgencyTutorialRunning && logic.isAnyTutorialRunning) return;
		        
            var result = logic.canUseMyFeature;
			// Both locked results show the same locked view with different text, and the level
			// text receives the required level. Any other result type throws.
			switch (result.type)
			{
				case CanUseFeatureResult.ResultType.DependencyLocked:
				    gui.sportAgencyLockedView.Show();
				    gui.sportAgencyLockedView.description = Loc.Get("sportAgencyUnlockMsg");
					break;
				case CanUseFeatureResult.ResultType.LockedNeededLevel:
				    gui.sportAgencyLockedView.Show();
                    gui.sportAgencyLockedView.description = Loc.Get("sportAgencyUnlockLVL", result.level);

                    break;
				case CanUseFeatureResult.ResultType.CanUse:
					view.Show();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

        public void UpdateView()
        {
            // Compares the active tab index with the Sportsmen tab; every other index is treated
            // as the buy tab.
            if (view.activeTab == (int) SportsmanAgencyTab.Sportsmen) // Sportsmen
            {
                UpdateSportsmen();
                UpdateSlotsSell();
            }
            else // Buy Sportsmen
            {
                // Showing the buy tab first clears any sportsman selection.
                DropSelection();
                UpdateSlotsBuy();
            }
        }
        
        /// Updates items count and their fields
        private void UpdateSportsmen()
        {
            // The view list is resized to the data count, so view items and data entries line up
            // by index.
            var sportsmenDataList = logic.sportsmen.GetSportsmenTypes(false);

            // Updates items count by given items count
            view.UpdateItemsCount(sportsmenDataList.Count);

            var viewItems = view.items;
            for (int i = 0; i < sportsmenDataList.Count; i++)
            {
                var data = sportsmenDataList[i];
                var viewItem = viewItems[i];

                viewItem.idx = i;
                // Training types get a colored count and the time icon. For example, 3 sportsmen
                // show as x3, wrapped in the color tag only while training.
                var itemCountText = data.isTraining ? "<color=#0080B0FF>x{0}</color>" : "x{0}";
                viewItem.text = string.Format(itemCountText, data.count);
                viewItem.sportType = data.sportsmanType;
                viewItem.showTimeIcon = data.isTraining;
            }
        }
        
        /// Updates "BuySlots" 
        private void UpdateSlotsBuy()
        {
            // Isolates the buy sub view inside the generic view before filling it.
            view.genericView.IsolateSubView("buy");

            var viewListController = view.slotsBuy;

            var slots = logic.slotsBuy;
            viewListController.UpdateItemsCount(slots.Count);
            for (int i = 0; i < slots.Count; i++)
            {
                var data = slots[i];
                var viewItem = viewListController.items[i];

                viewItem.icon = data.type;
                viewItem.text = data.name;
                viewItem.cost = data.cost;
                viewItem.isSold = data.isSold;
                viewItem.idx = i;
                // Counts only sportsmen of the slot's type in one of the states listed in
                // _availableSportsmanStates.
                viewItem.count = logic.sportsmen.GetSportsmanCount(data.type, null, _availableSportsmanStates);
                viewItem.OnClickCallback = OnBuyClick;
                viewItem.TimeOut_Callback = logic.BuyTimeOut;
            }
        }

        /// <summary>
        /// States treated as available when counting sportsmen for buy slots; sportsmen in any
        /// other state are not counted.
        /// </summary>
        private static readonly PersonState[] _availableSportsmanStates =
        {
            PersonState.Entering,
            PersonState.Idle,
            PersonState.ExerciseComplete
        };
        
        /// Updates "sellSlots"
        private void UpdateSlotsSell()
        {
            // Isolates the sell sub view inside the generic view before filling it.
            view.genericView.IsolateSubView("sell");
            
            var allSellData = logic.slotsSell;
            // Only the first slotsSellAvailable entries of slotsSell are drawn, so that count must
            // not exceed the list's length.
            int availableLength = logic.slotsSellAvailable;

            view.slotsSell.UpdateItemsCount(availableLength);
            var viewItems = view.slotsSell.items;
            
            for (int i = 0; i < availableLength; i++)
            {
                var data = allSellData[i];
                var viewItem = viewItems[i];

                viewItem.unlockCost = logic.unlockSlotCost;
                viewItem.idx = i;
                viewItem.state = data.state;
                viewItem.sportType = data.sportsmanType;
                viewItem.price = logic.SportsmanPrice(data.sportsmanType);
                viewItem.timer = data.timer;
                // The sell button shows only for a slot with no timer that is not complete, and
                // the claim button only for a complete slot. A slot with a running timer that is
                // not complete shows neither button.
                viewItem.btnSellOn = data.timer == null && !data.complete;
                viewItem.btnClaimOn = data.complete;
                viewItem.Sell_Callback = logic.Sell_Click;
                viewItem.TimeOut_Callback = logic.SellTimeOut;
                viewItem.Claim_Callback = logic.SellClaim_Click;
                viewItem.Unlock_Callback = logic.UnlockSell_Click;
            }
        }

        /// OnClick callback
        public void OnSportsmanSelected(UIBaseViewListItem viewItem)
        {
            // The sportsmen list holds SportsmenViewItem entries; the as cast yields null for any
            // other type.
            var item = viewItem as SportsmenViewItem;
            logic.SendSportsmanToSlot(item.sportType);
            UpdateView();
        }

        /// OnClick callback
        private void OnBuyClick(UIBaseViewListItem viewItem)
        {
            // Buy slots are addressed by the idx assigned in UpdateSlotsBuy, which matches the
            // slotsBuy index.
            logic.Buy_Click(viewItem.idx);
            UpdateView();
        }

        /// When cannot add sportsmen due to full gymRoomLimit shows confirmation dialog
        public void CannotAddSportsmanMessage()
        {
			// Fills the confirm window's content, then sets its confirm action to open the members
			// limit expansion.
			gui.confirmWnd.OnCannotAddSportsmen("idCancel");
            gui.confirmWnd.OnConfirm = logic.sportsmen.ShowExpandMembersLimit;

        }

        private void UpdateOverheadUI()
        {
            var result = logic.canUseMyFeature;

            if (overheadIcon != null && overheadIcon.icon != null)
            {
                // The icon is shown only while the feature can be used.
                overheadIcon.icon.gameObject.SetActive(logic.canUseMyFeature.canUse);
            }
        }

        private void OnOverheadUIClick()
        {
            // Clicking the icon goes through the same checks as the city click.
            OnShowByCityClick();
        }
        
        protected override UIBaseView GetView()
        {
            // Gives the base presenter the sportsmen agency window.
            return view;
        }
    }
}
