/*
 * Connects the storage logic to its window, the storage room model and an overhead icon above that
 * room. The window lists stored resources as slots ordered by count, with an optional delete mode,
 * and keeps that slot order as a snapshot while it stays open. Logic events update the room view,
 * dispatch the storage and platinum signals, and refresh the icon's visibility on level up. The
 * constructor wires fixed callbacks; Start and Destroy add and remove the show, hide and
 * city-click handlers as a pair.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Data;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
#endregion

namespace GalraLio.MyGym.Presentation
{
	public class PresentationStorage : BasePresentationNested<LogicStorage, PresentationPlayerProfileGame>
	{
		public static readonly string storageRoomTag = "StorageRoom";
		private static readonly string iconAttachmentObjectName = "icon_attachment";


		#region signals

		[Inject]
		public StorageUpdatedSignal StorageUpdated { get; set; }

		[Inject]
		public PlatinumUpdated PlatinumUpdated { get; set; }

		#endregion

		private View.UI.OverheadUI.Components.SingleActionIcon.Holder overheadIcon;
		private StorageRoomView storageRoomView;
		private bool deleteMode;
		/// <summary>
		/// Snapshot of the slot order shown in the window; null means UpdateView rebuilds it from
		/// the current resources.
		/// </summary>
		private List<StorageItemInfo> tmpItems;

		private StorageView view;
		
		/// <summary>
		/// The overhead icon is set up only when a tagged storage room exists and has an
		/// icon_attachment child. It then sits at that child's fixed position and opens the window
		/// when clicked.
		/// </summary>
		public PresentationStorage(LogicStorage logic, PresentationPlayerProfileGame parentFacade, ref View.UI.OverheadUI.Components.SingleActionIcon.Holder overheadIcon) : base(logic, parentFacade)
		{
			view = gui.storage;

			view.OnUpdateContentOnShow_Callback = UpdateView;
			// Assigned with =, while Start adds OnHideCallback with +=; reassigning this with =
			// later would drop the handler Start adds.
			view.OnHide_Callback = OnHide;
			view.onTabSwitchedCallback = OnTabSwitched;
			view.genericView.SetToggleCallback("delete", SwitchDeleteMode);
			view.genericView.SetButtonCallback("upgrade", () => parentFacade.WarnStorageIsFull(false));
			logic.onStorageUpdated += OnStorageUpdated;
			logic.onLevelUp += OnLevelUp;

			this.overheadIcon = overheadIcon;

			if (GameObject.FindGameObjectWithTag(storageRoomTag) != null)
			{
				storageRoomView = GameObject.FindGameObjectWithTag(storageRoomTag).GetComponent<StorageRoomView>();

				if (overheadIcon != null)
				{
					var storageRoomGo = GameObject.FindGameObjectWithTag(storageRoomTag);
					if (storageRoomGo != null)
					{
						var attach = storageRoomGo.transform.Find(iconAttachmentObjectName);
						if (attach != null)
						{
							overheadIcon.Instantiate(gui, true);
							overheadIcon.instance.onClick.AddListener(OnOverheadUIClick);
							overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(attach.position, true);
							var overheadUIData = new OverheadUIDataBuildings();
							overheadUIData.state = OverheadUIDataBuildings.State.RoomStorage;
							overheadUIData.ApplyData(overheadIcon.instance);
						}
					}
				}
				else
				{
					Debug.LogWarningFormat("{0}: Missing Overhead UI Icon prefab.", GetType().Name);
				}
			}
		}

		public void Start()
		{
			UpdateOverheadUI();

			view.OnShow_Callback += OnShowCallback;
			view.OnHide_Callback += OnHideCallback;
			view.onShowByCityClick += OnShowByCityClick;

			gui.makeJuice.storageInfoGetter = GetStorageRatio;
			gui.makeJuice.storageCapacityGetter = () => logic.capacityRatio;
		}

		public void Destroy()
		{
			view.OnShow_Callback -= OnShowCallback;
			view.OnHide_Callback -= OnHideCallback;
			view.onShowByCityClick -= OnShowByCityClick;
		}

		private void OnShowByCityClick()
		{
			if (!logic.isAnyTutorialRunning)
				view.Show();
		}

		private void OnShowCallback()
		{
			// Sportsman events are listened to only while the window is visible. New, not
			// restored, sportsmen and type changes then refresh the open window.
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += SportsmanTypeChangedEventOnEvent;
			StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event += CharacterBirthEventOnEvent;
		}

		private void OnHideCallback()
		{
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= SportsmanTypeChangedEventOnEvent;
			StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -= CharacterBirthEventOnEvent;
		}

		private void CharacterBirthEventOnEvent(Person person, bool restored, CharacterDestination destination)
		{
			if (person is PersonSportsman && !restored)
				UpdateView();
		}

		private void SportsmanTypeChangedEventOnEvent(PersonSportsman personSportsman, SportsmanType sportsmanType)
		{
			UpdateView();
		}

		string GetStorageRatio()
		{
			// Example: 12 items with capacity 50 gives "12/50".
			int currAmount = logic.countTotal;
			return currAmount + "/" + logic.capacity;
		}

		public void OnStorageUpdated(int countTotal, int capacity, float capacityRatio, bool haveNew)
		{
			if (storageRoomView != null)
			{
				storageRoomView.OnStorageUpdated(capacityRatio);
			}
			StorageUpdated.Dispatch();

			PlatinumUpdated.Dispatch(logic.GetPlatinumCount());
		}

		public void OnStorageUpgraded(int from, int to)
		{
			gui.confirmWnd.OnCustom(
				Loc.Get("storageUpgradedHeader"),
				Loc.Get("storageUpgradedMessage", from, to)
			);
		}

		public void OnLevelUp(int level)
		{
			UpdateOverheadUI();
		}

		private void OnTabSwitched(int tabindex)
		{
			UpdateView();
		}

		private void OnHide()
		{
			deleteMode = false;
			tmpItems = null;
		}
		private void UpdateView()
		{
			// The fresh list is sorted by count, highest first. The snapshot is kept instead when
			// it only differs by slots whose resource count dropped to zero. Example: snapshot [A,
			// B, C], A deleted down to 0, fresh list [B, C]; A is removed and the order B, C
			// stays.
			var i_resources = StorageItemInfo.GetItems(logic.resources).OrderByDescending(i => i.count);
			var l_resources = i_resources.ToList();
			if (tmpItems == null)
			{
				tmpItems = l_resources;
			}
			else
			{
				// Drops one emptied slot per pass until the sizes match.
				while (tmpItems.Count != l_resources.Count)
				{
					bool removed = false;
					foreach (var item in tmpItems)
					{
						if (HasClearedStorageSlot(item))
						{
							tmpItems.Remove(item);
							removed = true;
							break;
						}
					}
					// When no emptied slot is left to drop, for example because a new resource
					// appeared, the snapshot is replaced with the fresh sorted list.
					if (!removed)
					{
						tmpItems = l_resources;
						break;
					}
				}
			}
			
			var items = tmpItems;

			view.UpdateItemsCount(items.Count);
			var viewItems = view.items;

			view.capacityRatioStr = logic.capacityRatioStr;
			view.capacityRatio = logic.capacityRatio;
			view.genericView.SetActive("upgrade", logic.canUpgrade);
			view.genericView.SetToggelOn("delete", deleteMode);

			for (int i = 0; i < items.Count; ++i)
			{
				var info = items[i];
				var viewItem = viewItems[i];
				var viewVars = viewItems[i].genericView;

				// idx is rewritten on every refresh and the delete callback reads viewItem.idx
				// when clicked, so each button deletes the item its slot shows now.
				viewItem.idx = i;

				viewVars.SetSprite("icon", info.sprite);
				viewVars.SetText("count", "x" + logic.GetResourcesCount(info.id));
				viewVars.SetActive("delete", deleteMode);

				viewVars.SetButtonCallback("delete", () => DeleteItem(viewItem.idx));

				viewItem.hint.title = info.hintTitle;
				viewItem.hint.desc = info.hintDesc;
			}
			logic.OnWinStorageOpen();
		}

		private bool HasClearedStorageSlot(StorageItemInfo storageItem)
		{
			if (logic.GetResourcesCount(storageItem.id) == 0)
				return true;
			return false;
		}

		private void SwitchDeleteMode(bool value)
		{
			deleteMode = value;
			tmpItems = null;
			UpdateView();
		}

		private void DeleteItem(int idx)
		{
			// idx indexes the snapshot, which matches the slot order in the window.
			var items = tmpItems;
			if (idx >= items.Count)
			{
				Debug.LogError("PresentationStorage:DeleteItem wrong idx");
				return;
			}

			var info = items[idx];


			// UpdateView afterwards drops the slot if this resource's count reached zero.
			logic.SpendResource(info.id, new MoneyInfo("Delete from storage", info.id.ToString()));


			UpdateView();
		}

		private void UpdateOverheadUI()
		{
			if (overheadIcon != null && overheadIcon.icon != null)
			{
				// The icon is shown only while logic.IsAvailable returns true.
				overheadIcon.icon.gameObject.SetActive(logic.IsAvailable());
			}
		}

		private void OnOverheadUIClick()
		{
			view.Show();
		}
	}
}
