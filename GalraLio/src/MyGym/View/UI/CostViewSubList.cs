/*
 * Shows a price as a row of cost items, or as a countdown in place of the row. The mode is chosen
 * by the two SetView overloads on a nested mediator that is created on first access. Each item
 * compares what the player holds, read from the profile, with the required amount. It colors the
 * count, shows either the goal-reached panel or the fitbucks panel, and writes the fitbucks
 * figure. Resource items raise hint start/end through the mediator's events, which Awake relays to
 * the view's own events. In timer mode, Update refreshes the text every frame until time runs out,
 * then raises onTimerFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Core.Timer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GalraLio.MyGym.Core.Assets;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.UI
{
	public class CostViewSubList : UIViewSubList<CostViewSubListItem>
	{
		public UnityEvent onTimerFinished = new UnityEvent();
		private TimerFloat timer;

		/// <summary>
		/// Raised from the resource items' hint callbacks by way of the mediator. Awake subscribes
		/// relays that call these without a null check.
		/// </summary>
		public event Action<ResourceType, RectTransform> onShowHintRequest;
		public event Action onHideTooltipRequest;

		#region Mediator

		private CostViewSubListMediator mediatorInstance;
		/// <summary>
		/// Lazily created and cached, so Awake and outside callers share one mediator bound to this
		/// view.
		/// </summary>
		public CostViewSubListMediator mediator
		{
			get
			{
				return mediatorInstance ?? (mediatorInstance = new CostViewSubListMediator(this));
			}
		}

		public class CostViewSubListMediator
		{
			private CostViewSubList view;

			public CostViewSubListMediator(CostViewSubList costViewSubList)
			{
				view = costViewSubList;
			}

			public event Action<ResourceType, RectTransform> onShowHintRequest;
			public event Action onHideTooltipRequest;

			/// <summary>
			/// Switches to timer mode. Update then keeps polling this timer until it finishes; the
			/// text is refreshed immediately so it never shows a stale value.
			/// </summary>
			public void SetView(TimerFloat timer)
			{
				view.genericView.SetActive("resourcesPanel", false);
				view.genericView.SetActive("timerPanel", true);
			
				view.timer = timer;
				view.UpdateTimerView();
			}

			/// <summary>
			/// Switches to cost mode, and clearing the timer stops Update from polling. The item
			/// count follows the cost type: 0 for None, 1 for coins or bucks, the resource count
			/// for ResourcesOnly, and resources + 1 for ResourcesAndCoins. Any other type throws.
			/// </summary>
			public void SetView(Cost cost, IPlayerProfileInteractionProvider profile)
			{
				view.genericView.SetActive("resourcesPanel", true);
				view.genericView.SetActive("timerPanel", false);
				view.timer = null;

				KeyValuePair<ResourceType, int>[] resArray = null;
				int itemCount = 0;

				switch (cost.type)
				{
					case Cost.CostType.None:
						itemCount = 0;
						break;

					case Cost.CostType.CoinsOnly:
						itemCount = 1;
						break;

					case Cost.CostType.BucksOnly:
						itemCount = 1;
						break;

					case Cost.CostType.ResourcesOnly:
						resArray = cost.resources.ToArray();
						itemCount = cost.resources.Count;
						break;

					case Cost.CostType.ResourcesAndCoins:
						resArray = cost.resources.ToArray();
						itemCount = cost.resources.Count + 1;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}

				view.UpdateItemsCount(itemCount);

				// ClearHintCallbacks runs on every item, including items from earlier calls,
				// before SetResource adds new startHint/endHint listeners.
				foreach (var item in view.items)
				{
					item.ClearHintCallbacks();
				}


				// Slot 0 holds the coin or buck amount unless the cost is ResourcesOnly, and
				// resources fill the remaining slots in order. Example: ResourcesAndCoins with two
				// resources gives three items: coins, resArray[0], resArray[1].
				for (int itemIdx = 0, resourceIdx = 0; itemIdx < itemCount; itemIdx++)
				{
					CostViewSubListItem item = view[itemIdx];
					if (cost.type != Cost.CostType.ResourcesOnly && itemIdx == 0)
					{
						if (cost.type == Cost.CostType.BucksOnly)
							SetBucks(item, cost.value, profile);
						else
							SetCoins(item, cost.value, profile);
					}
					else
					{
						SetResource(item, resArray[resourceIdx], profile);
						resourceIdx++;
					}
				}
			}

			/// <summary>
			/// The fitbucks figure is the per-unit bucks price times the shortfall, clamped at
			/// zero. Example: needs 5, has 3, price 4 gives 8. With no shortfall it is 0, and its
			/// panel is hidden.
			/// </summary>
			private void SetResource(CostViewSubListItem itemView, KeyValuePair<ResourceType, int> resource, IPlayerProfileInteractionProvider profile)
			{
				int playerCurrentCount = profile.storage.GetResourcesCount(resource.Key);
				int costCount = resource.Value;
				int fitbucks;

				ResourceShopInfo resourceShopInfo = DataTables.instance.resourceShop[resource.Key];
				fitbucks = resourceShopInfo.bucks * Mathf.Max(0, resource.Value - profile.storage.GetResourcesCount(resource.Key));

				bool hasCount = playerCurrentCount >= costCount;
				string color = !hasCount ? "red" : "#B0E727FF";
				Color shadowColor = !hasCount ? Color.white : Color.black;

				// When the player is short, the whole count is gray and only the held amount is
				// colored. When enough is held, both numbers take the color.
				string countInfo = !hasCount ? string.Format(@"<color=#333333>" + "<color={0}>{1}</color>" + "/{2}</color>", color, playerCurrentCount, costCount) : string.Format("<color={0}>" + "{1}/{2}</color>", color, playerCurrentCount, costCount);

				((Shadow) itemView.genericView.GetComponent<Outline>("itemCount")).effectColor =
					shadowColor;

				itemView.genericView.SetSprite("itemIcon",
					SingletonResource<GUICollections>.instance.GetSprite(resource.Key));
				itemView.genericView.SetText("itemCount", countInfo);
				itemView.genericView.SetActive("goalReachedPanel", hasCount);
				itemView.genericView.SetActive("fitbucksCostPanel", !hasCount);
				itemView.genericView.SetText("fitbucksCostText", fitbucks.ToString());

				// The resource type is stored on the item, so the hint listener can recover it
				// from the item it receives.
				itemView.idx = (int) resource.Key;

				// The mediator's event is read when the hint fires, so subscribers added after
				// SetView still receive it.
				itemView.startHint.AddListener((item) =>
				{
					if(onShowHintRequest != null)
					{
						onShowHintRequest((ResourceType)item.idx, (RectTransform)item.transform);
					}
				});

				itemView.endHint.AddListener((item) =>
				{
					if (onHideTooltipRequest != null)
					{
						onHideTooltipRequest();
					}
				});
			}

			/// <summary>
			/// Unlike coins and resources, buck items show only the price, not held/needed. The
			/// fitbucks text shows the full price even when the player is short of only part of it.
			/// </summary>
			private void SetBucks(UIGenericMonoBehaviour itemView, int count, IPlayerProfileInteractionProvider profile)
			{
				Sprite bucksSprite = SingletonResource<GUICollections>.instance.commonIcons.array[0];

				bool hasCount = (profile.fitBucks >= count);

				Color shadowColor = Color.white;

				string countInfo = string.Format(@"<color=#333333>" + "{0}</color>", count);

				((Shadow)itemView.genericView.GetComponent<Outline>("itemCount")).effectColor =
					shadowColor;

				itemView.genericView.SetSprite("itemIcon", bucksSprite);
				itemView.genericView.SetText("itemCount", countInfo);
				itemView.genericView.SetActive("goalReachedPanel", hasCount);
				itemView.genericView.SetActive("fitbucksCostPanel", !hasCount);
				itemView.genericView.SetText("fitbucksCostText", count.ToString());
			}

			private void SetCoins(UIGenericMonoBehaviour itemView, int count, IPlayerProfileInteractionProvider profile)
			{
				int playerCurrentCount = profile.coins;
				int costCount = count;
				// Converts only the coin shortfall, cost minus held, into fitbucks.
				int fitbucks = CurrencyExchange.CoinsToFitBucks(costCount - playerCurrentCount);

				bool hasCount = playerCurrentCount >= costCount;
				string color = !hasCount ? "red" : "#B0E727FF";
				Color shadowColor = !hasCount ? Color.white : Color.black;

				string countInfo = !hasCount ? string.Format(@"<color=#333333>" + "<color={0}>{1}</color>" + "/{2}</color>", color, playerCurrentCount, costCount) : string.Format("<color={0}>" + "{1}/{2}</color>", color, playerCurrentCount, costCount);

				((Shadow)itemView.genericView.GetComponent<Outline>("itemCount")).effectColor =
					shadowColor;

				itemView.genericView.SetSprite("itemIcon", SingletonResource<GUICollections>.instance.GetSpriteCoins());
				itemView.genericView.SetText("itemCount", countInfo);
				itemView.genericView.SetActive("goalReachedPanel", hasCount);
				itemView.genericView.SetActive("fitbucksCostPanel", !hasCount);
				itemView.genericView.SetText("fitbucksCostText", fitbucks.ToString());
				var text = itemView.genericView.GetComponent<Text>("itemCount");
				text.fontSize = 40;
			}
		}

		#endregion Mediator

		/// <summary>
		/// Points itemsRoot at the resources panel before any SetView call. It also forwards the
		/// mediator's hint events to this view's events.
		/// </summary>
		private void Awake()
		{
			itemsRoot = genericView.GetTransform("resourcesPanel", false);

			mediator.onShowHintRequest += (type, transform) =>
			{
				onShowHintRequest(type, transform);
			};

			mediator.onHideTooltipRequest += () =>
			{
				onHideTooltipRequest();
			};
		}

		/// <summary>
		/// When the timer is done it is cleared before onTimerFinished is invoked. A listener that
		/// starts a new timer through SetView therefore keeps it instead of having it wiped.
		/// </summary>
		private void Update()
		{
			if(timer == null)
				return;

			UpdateTimerView();

			if (timer.secondsToFinish > 0)
				return;

			timer = null;

			onTimerFinished.Invoke();
		}

		/// <summary>
		/// Negative remaining time shows as zero, and fractions are truncated; for example, 59.7
		/// seconds shows as 59.
		/// </summary>
		private void UpdateTimerView()
		{
			int secondsRemain = 0;
			if (timer != null && timer.secondsToFinish >= 0)
				secondsRemain = (int) timer.secondsToFinish;

			genericView.SetText("timeText", PrintHelper.GetTimeString(new TimeSpan(0, 0, secondsRemain)));
		}
	}
}
