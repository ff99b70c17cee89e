/*
 * Shows a price either as a countdown or as a row of cost items, each comparing what the player
 * holds with what is needed and showing the fitbucks cost of any shortfall. The nested mediator
 * holds the display logic: its SetView overloads switch between the resource and timer panels,
 * resize the item list and fill each item. Its hint events reach outside listeners through the
 * view's own events, which Awake wires up. In timer mode Update redraws the text every frame and
 * raises onTimerFinished once the timer runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Assets;
using Core.Timer;
using Data;
using Data.PlayerProfile;
using Presentation.Providers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View.UI.Base;
using PrefabSingletons = Presentation.PrefabSingletons;

namespace View.UI
{
	public class CostViewSubList : UIViewSubList<CostViewSubListItem>
	{
		/// <summary>
		/// Created lazily by the view's mediator property; it writes straight into the view's
		/// private timer and UI elements, so callers fill the view through it.
		/// </summary>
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
			/// Setting the timer makes Update keep the countdown current from now on; the direct
			/// redraw shows the time at once instead of waiting for the next Update.
			/// </summary>
			public void SetView(TimerFloat timer)
			{
				view.genericView.SetActive("resourcesPanel", false);
				view.genericView.SetActive("timerPanel", true);
				view.timer = timer;
				view.UpdateTimerView();
			}
			
			public void SetView(Cost cost, IPlayerProfileInteractionProvider profile)
			{
				view.genericView.SetActive("resourcesPanel", true);
				view.genericView.SetActive("timerPanel", false);
				// Clearing the timer stops Update from redrawing the countdown and from raising
				// onTimerFinished while costs are shown.
				view.timer = null;
				
				KeyValuePair<ResourceType, int>[] resources = null;
				// One item per resource, plus one leading coins or bucks item where the type has
				// one; ResourcesAndCoins with two resources gives 3 items.
				int itemsCount = 0;
				switch (cost.type)
				{
					case Cost.CostType.None:
						itemsCount = 0;
						break;
					case Cost.CostType.CoinsOnly:
					case Cost.CostType.BucksOnly:
						itemsCount = 1;
						break;
					case Cost.CostType.ResourcesOnly:
						resources = cost.resources.ToArray();
						itemsCount = cost.resources.Count;
						break;
					case Cost.CostType.ResourcesAndCoins:
						resources = cost.resources.ToArray();
						itemsCount = cost.resources.Count + 1;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
				
				view.UpdateItemsCount(itemsCount);
				
				foreach (var item in view.items)
				{
					// Runs before SetResource adds new hint listeners, so each reused item is
					// reset first.
					item.ClearHintCallbacks();
				}
				
				var resourceIndex = 0;
				for (var i = 0; i < itemsCount; i++)
				{
					var itemView = view[i];
					// For every type but ResourcesOnly, slot 0 is the currency item: BucksOnly
					// goes to SetBucks, while CoinsOnly and ResourcesAndCoins go to SetCoins, both
					// using cost.value. Resource slots follow, so with ResourcesAndCoins slot 1
					// takes resources[0].
					if (cost.type != Cost.CostType.ResourcesOnly && i == 0)
					{
						if (cost.type == Cost.CostType.BucksOnly)
						{
							SetBucks(itemView, cost.value, profile);
						}
						else
						{
							SetCoins(itemView, cost.value, profile);
						}
						continue;
					}
					
					// resourceIndex advances separately from i because slot 0 may already hold the
					// currency item.
					SetResource(itemView, resources[resourceIndex++], profile);
				}
			}

			private void SetResource(CostViewSubListItem itemView, KeyValuePair<ResourceType,int> resource, IPlayerProfileInteractionProvider profile)
			{
				int current = profile.storage.GetResourcesCount(resource.Key);
				int requirement = resource.Value;
				// Unit price from the resource shop times the missing amount, floored at zero:
				// need 5, hold 2, unit price 3 gives 9.
				int fitBucks = DataTables.instance.resourceShop[resource.Key].bucks * Mathf.Max(0, resource.Value - profile.storage.GetResourcesCount(resource.Key));
				
				bool isGoalReached = current >= requirement;
				string colorHex = !isGoalReached ? "red" : "#B0E727FF";
				Color borderColor = !isGoalReached ? Color.white : Color.black;
				
				// When short, only the held amount is red inside dark text, as in 2/5; when met,
				// the whole 5/5 is green.
				string text = !isGoalReached ? 
					$"<color=#333333><color={colorHex}>{current}</color>/{requirement}</color>"
					: $"<color={colorHex}>{current}/{requirement}</color>";
				
				itemView.genericView.GetComponent<Outline>("itemCount").effectColor = borderColor;
				itemView.genericView.SetSprite("itemIcon", Cost.GetSprite(resource.Key));
				itemView.genericView.SetText("itemCount", text);
				itemView.genericView.SetActive("goalReachedPanel", isGoalReached);
				itemView.genericView.SetActive("fitbucksCostPanel", !isGoalReached);
				itemView.genericView.SetText("fitbucksCostText", fitBucks.ToString());

				// The item index stores the resource type so the hint listeners can read it back
				// from the item when they fire.
				itemView.idx = (int)resource.Key;
				itemView.startHint.AddListener(item => onShowHintRequest?.Invoke((ResourceType)item.idx, (RectTransform)item.transform));
				itemView.endHint.AddListener(item => onHideTooltipRequest?.Invoke());
			}

			private void SetBucks(UIGenericMonoBehaviour itemView, int count, IPlayerProfileInteractionProvider profile)
			{
				Sprite sprite = SingletonResource<GUICollections>.instance.commonIcons.array[0];
				// canBuy compares the profile's fitBucks with the price; the text stays dark and
				// the border white either way.
				bool canBuy = profile.fitBucks >= count;
				Color borderColor = Color.white;
				
				string text = $"<color=#333333>{count}</color>";
				
				itemView.genericView.GetComponent<Outline>("itemCount").effectColor = borderColor;
				itemView.genericView.SetSprite("itemIcon", sprite);
				itemView.genericView.SetText("itemCount", text);
				itemView.genericView.SetActive("goalReachedPanel", canBuy);
				itemView.genericView.SetActive("fitbucksCostPanel", !canBuy);
				itemView.genericView.SetText("fitbucksCostText", count.ToString());
			}

			private void SetCoins(UIGenericMonoBehaviour itemView, int count, IPlayerProfileInteractionProvider profile)
			{
				int current = profile.coins;
				int requirement = count;
				// When coins already cover the cost the difference is zero or negative, but the
				// panel showing it is hidden in that case.
				int fitBucks = Cost.CoinsToFitBucks(requirement - current);
				
				bool isGoalReached = current >= requirement;
				string colorHex = !isGoalReached ? "red" : "#B0E727FF";
				Color borderColor = !isGoalReached ? Color.white : Color.black;
				
				string text = !isGoalReached
					? $"<color=#333333><color={colorHex}>{current}</color>/{requirement}</color>"
					: $"<color={colorHex}>{current}/{requirement}</color>";
				
				itemView.genericView.GetComponent<Outline>("itemCount").effectColor = borderColor;
				itemView.genericView.SetSprite("itemIcon", Cost.GetSpriteCoins());
				itemView.genericView.SetText("itemCount", text);
				itemView.genericView.SetActive("goalReachedPanel", isGoalReached);
				itemView.genericView.SetActive("fitbucksCostPanel", !isGoalReached);
				itemView.genericView.SetText("fitbucksCostText", fitBucks.ToString());
				itemView.genericView.GetComponent<UnityEngine.UI.Text>("itemCount").fontSize = 40;
			}
		}
		
		/// <summary>
		/// Backing delegates for the public events; Awake forwards the mediator's events into them.
		/// </summary>
		private Action<ResourceType, RectTransform> showHintRequestHandlers;
		public event Action<ResourceType, RectTransform> onShowHintRequest
		{
			add => showHintRequestHandlers += value;
			remove => showHintRequestHandlers -= value;
		}
		
		private Action hideTooltipRequestHandlers;
		public event Action onHideTooltipRequest
		{
			add => hideTooltipRequestHandlers += value;
			remove => hideTooltipRequestHandlers -= value;
		}
		
		public UnityEvent onTimerFinished = new UnityEvent();

		private CostViewSubListMediator mediatorInstance;
		/// <summary>
		/// Built on first access, so Awake's subscriptions and outside callers share one mediator.
		/// </summary>
		public CostViewSubListMediator mediator => mediatorInstance ?? (mediatorInstance = new CostViewSubListMediator(this));
		
		private TimerFloat timer;
		
		private void Awake()
		{
			// Items are placed under the resources panel, so hiding that panel in timer mode hides
			// them too.
			itemsRoot = genericView.GetTransform("resourcesPanel", false);
			mediator.onShowHintRequest += (type, transform) => showHintRequestHandlers(type, transform);
			mediator.onHideTooltipRequest += () => hideTooltipRequestHandlers();
		}
		
		private void Update()
		{
			if (timer == null) return;
			UpdateTimerView();
			// Fires once: the timer is cleared before the event, so later frames return at the
			// first check.
			if (timer.secondsToFinish > 0) return;
			timer = null;
			onTimerFinished.Invoke();
		}
		
		private void UpdateTimerView()
		{
			// A null or negative remaining time is shown as zero.
			int seconds = 0;
			if (timer != null && timer.secondsToFinish >= 0)
			{
				seconds = (int) timer.secondsToFinish;
			}
			// Splits whole seconds into parts: 3725 s gives 62 minutes and 1 hour, so TimeSpan(1,
			// 2, 5).
			var minutes = seconds / 60;
			var hours = minutes / 60;
			var ts = new TimeSpan(hours, minutes%60, seconds%60);
			genericView.SetText("timeText", PrintHelper.GetTimeString(ts));
		}
	}
}
