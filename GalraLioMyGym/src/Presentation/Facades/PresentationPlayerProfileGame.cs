/*
 * Game-scene profile presenter that exposes the injected storage and turns a full storage into an
 * upgrade offer. WarnStorageIsFull either shows a confirm window whose confirmation opens the
 * upgrade window, or opens that window directly. The upgrade window fills a buy-with-resources
 * view with the current, next and added capacity, and it blocks room activation while the camera
 * recenters. Buying calls Storage.BuyNextUpgrade and reports the new capacity only when the
 * purchase succeeds.
 */
using System;
using GalraLio;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using static GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
	[AddComponentMenu("Kingdom/Presentation/Facades/Presentation Player Profile Game")]
	[DisallowMultipleComponent]
	public class PresentationPlayerProfileGame : PresentationPlayerProfileBase
	{
		public Holder storageOverheadIcon;

		[Inject]
		public Logic.Tutorial.LogicTutorial LogicTutorial { get; set; }

		[Inject]
		public Game Game { get; set; }

		[Inject]
		public IStorage Storage { get; set; }

		public override IStorage storage { get => Storage; }



		public override void Subscribe(ILogicPlayerProfile playerProfile)
		{
			base.Subscribe(playerProfile);
		}


		internal void OnPostLoadEvent()
		{
			gui.hud.RequestUpdateHUD();
		}

		internal void OnNotEnoughMoneyEvent(ItemPrice price, bool spendBucksIfNecessary)
		{
			gui.NeedMoneyMsg(price, spendBucksIfNecessary);
		}

		public override void WarnStorageIsFull(bool showWarningFirst)
		{
			if (showWarningFirst)
			{
				gui.confirmWnd.OnStorageNotEnough();
				// The upgrade window opens only once the player confirms the warning.
				gui.confirmWnd.OnConfirm = ShowUpgradeStorageWindow;
			}
			else
			{
				ShowUpgradeStorageWindow();
			}
		}

		private void ShowUpgradeStorageWindow()
		{
			// When no further capacity level exists, this logs an error and returns before any
			// purchase view is built.
			if (!storage.CanUpgrade)
			{
				Debug.LogError("PresentationStorage : upgrade not available");
				return;
			}

			BuyWithResourcesView view = PresentationBuyHelper.BuyWithResources(gui, this, storage.CapacityUpgradeCost, OnBuyClicked);

			view.header = Loc.Get("storageExpandHeader");

			UIGenericView content = view.IsolateHeader("expandStorage");
			content.SetText("from", storage.Capacity.ToString());
			content.SetText("to", storage.CapacityNext.ToString());
			// Shows the increase. For example, a capacity of 100 with a next capacity of 150 gives
			// "+50".
			content.SetText("diff", "+" + (storage.CapacityNext - storage.Capacity));
			content.SetText("description", Loc.Get("storageExpandIncreaseCap"));

			view.actionButtonPrefixText = Loc.Get("idUpgrade");

			// Rooms stay unclickable until the completion callback of the camera move turns
			// activation back on.
			clubInteractionProvider.AllowRoomsActivation(false);
			CameraController.instance.CenterCameraOn(new Vector3(-3.6f, 0, 0.2f), obj =>
			{
				clubInteractionProvider.AllowRoomsActivation(true);
			});
		}

		private void OnBuyClicked()
		{
			// The success message appears only when the purchase went through, and nothing is
			// shown when it fails.
			if (Storage.BuyNextUpgrade())
			{
				gui.confirmWnd.OnCustom(
					Loc.Get("storageUpgradedHeader"),
					Loc.Get("storageUpgradedMessage", Storage.Capacity)
				);
			}
		}
	}

}
