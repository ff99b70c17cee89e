/*
 * Presents the sport agency window, which has two tabs. Tab 0 lists the player's sportsmen by type
 * together with the sell slots, and any other tab shows the buy slots. Each refresh pulls fresh
 * data from the agency logic and LogicSportsmen, rebuilds the list items, and wires their buttons
 * back to logic calls. Refreshes come from showing the view, switching tabs, selecting or buying,
 * the buy-slot timer running out, and two static person events while the view is visible. Hiding
 * the view or switching to the buy tab drops the selection and cleans up the sell slots.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;


namespace GalraLio.MyGym.Presentation.Facades
{
	[AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sport Agency")]
	[DisallowMultipleComponent]
	public class PresentationSportAgency : BasePresenter<PresentationSportAgency, LogicSportAgency>
	{

		private SportsmenAgencyView view;

		[Inject]
		public Logic.Tutorial.LogicTutorial LogicTutorial { get; set; }

		[Inject]
		public LogicSportsmen LogicSportsmen { get; set; }

		protected override void Start()
		{
			base.Start();

			view = gui.sportsmenAgency;
			// Every refresh path ends in UpdateView, which uses the active tab to decide what to
			// rebuild.
			view.OnUpdateContentOnShow_Callback = UpdateView;
			view.OnItemSelected_Callback = OnSportsmanSelected;
			view.onTabSwitchedCallback += tab => UpdateView();
			view.updateTimer += UpdateTimer;
			view.OnHide_Callback += DropSelection;

			// OnDestroy removes these static handlers again. Otherwise they would keep calling
			// this presenter after it is destroyed.
			SportsmanTypeChangedEvent.Event += SportsmanTypeChangedEventOnEvent;
			CharacterBirthEvent.Event += CharacterBirthEventOnEvent;
		}

		protected override void OnDestroy()
		{
			SportsmanTypeChangedEvent.Event -= SportsmanTypeChangedEventOnEvent;
			CharacterBirthEvent.Event -= CharacterBirthEventOnEvent;

			base.OnDestroy();
		}

		public void DropSelection()
		{
			view.SetSelectedItem(null);
			logic.CleanUpSellSlots();
		}

		private void CharacterBirthEventOnEvent(Person person, bool restored, Destination destination)
		{
			// Only newly born sportsmen trigger a refresh. Restored persons, other person types
			// and any event that arrives while the window is hidden are ignored.
			if (view.isVisible && person is PersonSportsman && !restored)
				UpdateView();
		}

		private void SportsmanTypeChangedEventOnEvent(PersonSportsman personSportsman, SportsmanType sportsmanType)
		{
			if (view.isVisible)
				UpdateView();
		}

		private void UpdateTimer()
		{
			// The view calls this on its timer, and the countdown text is refreshed on every call.
			view.textTime = PrintHelper.GetTimeString(logic.timerBuySlots.TimeSpan);

			// When the countdown has run out, the buy slots are regenerated and the lists are
			// rebuilt with them.
			if (logic.timerBuySlots.SecondsToFinish <= 0)
			{
				logic.RefreshBuySlots();
				UpdateView();
			}
		}

		public void ShowView()
		{
			view.Show();
		}

		public void UpdateView()
		{
			if (view.activeTab == 0)
			{
				UpdateSportsmen();
				UpdateSlotsSell();
			}
			else
			{
				// Leaving the sell tab clears any selected sportsman and lets the logic clean up
				// the sell slots.
				DropSelection();
				UpdateSlotsBuy();
			}
		}

		private void UpdateSportsmen()
		{
			List<LogicSportsmen.SportsmenSelection> availableTypes = LogicSportsmen.GetSportsmenTypes(false);

			view.UpdateItemsCount(availableTypes.Count);

			List<SportsmenViewItem> viewItems = view.items;

			int idx = 0;
			foreach (LogicSportsmen.SportsmenSelection type in availableTypes)
			{
				SportsmenViewItem viewItem = viewItems[idx];

				viewItem.idx = idx;

				// A type still in training gets its count wrapped in a rich-text color tag and
				// shows the time icon. A count of 3 reads as x3 in both cases.
				string text = type.isTraining ? "<color=#0080B0FF>x{0}</color>" : "x{0}";

				viewItem.text = string.Format(text, type.count);
				viewItem.sportType = type.sportsmanType;
				viewItem.showTimeIcon = type.isTraining;

				idx++;
			}
		}

		private void UpdateSlotsBuy()
		{
			view.genericView.IsolateSubView("buy");

			SportsmenAgencyViewListBuy list = view.slotsBuy;
			List<SportAgencyBuySlot> slots = logic.slotsBuy;

			list.UpdateItemsCount(slots.Count);

			for (int i = 0; i < slots.Count; i++)
			{
				SportAgencyBuySlot slot = slots[i];
				SportsmenAgencyViewItemBuy viewItem = list.items[i];

				viewItem.icon = slot.type;
				viewItem.text = slot.name;
				viewItem.cost = slot.cost;
				viewItem.isSold = slot.isSold;
				viewItem.idx = i;
				// Counts sportsmen of this slot's type that are in the Entering, Idle or
				// ExerciseComplete states.
				viewItem.count = LogicSportsmen.GetSportsmanCount(slot.type, null,
					PersonState.Entering,
					PersonState.Idle,
					PersonState.ExerciseComplete);

				viewItem.OnClickCallback = OnBuyClick;

				viewItem.TimeOut_Callback = logic.BuyTimeOut;
			}
		}

		private void UpdateSlotsSell()
		{
			view.genericView.IsolateSubView("sell");

			List<SportAgencySellSlot> slots = logic.slotsSell;
			int slotsAvailable = logic.slotsSellAvailable;

			// Only the available slots are shown, so logic.slotsSell must hold at least
			// slotsSellAvailable entries for slots[i] below.
			view.slotsSell.UpdateItemsCount(slotsAvailable);

			List<SportsmenAgencyViewItemSell> viewItems = view.slotsSell.items;

			for (int i = 0; i < slotsAvailable; i++)
			{
				SportAgencySellSlot slot = slots[i];
				SportsmenAgencyViewItemSell viewItem = viewItems[i];

				viewItem.unlockCost = logic.unlockSlotCost;

				viewItem.idx = i;
				viewItem.state = slot.state;
				viewItem.sportType = slot.sportsmanType;
				viewItem.price = logic.SportsmanPrice(slot.sportsmanType);
				viewItem.timer = slot.timer;

				// Sell is offered only for a slot that has no running timer and is not complete.
				// Claim is offered exactly when the slot is complete, so the two buttons never
				// show together.
				viewItem.btnSellOn = slot.timer == null && !slot.complete;

				viewItem.btnClaimOn = slot.complete;

				viewItem.Sell_Callback = logic.Sell_Click;

				viewItem.TimeOut_Callback = logic.SellTimeOut;

				viewItem.Claim_Callback = logic.SellClaim_Click;

				viewItem.Unlock_Callback = logic.UnlockSell_Click;
			}
		}

		public void OnSportsmanSelected(UIBaseViewListItem viewItem)
		{
			// The selected item is expected to be a SportsmenViewItem. Any other type leaves item
			// null.
			SportsmenViewItem item = viewItem as SportsmenViewItem;

			logic.SendSportsmanToSlot(item.sportType);

			UpdateView();
		}

		private void OnBuyClick(UIBaseViewListItem viewItem)
		{
			// The clicked item's idx is the slot index assigned in UpdateSlotsBuy.
			logic.Buy_Click(viewItem.idx);

			UpdateView();
		}

		public void CannotAddSportsmanMessage()
		{
			gui.confirmWnd.OnCannotAddSportsmen("idCancel");
			// Confirming the message opens the members limit expansion in LogicSportsmen.
			gui.confirmWnd.OnConfirm = LogicSportsmen.ShowExpandMembersLimit;
		}

		protected override UIBaseView GetView()
		{
			return view;
		}
	}

}
