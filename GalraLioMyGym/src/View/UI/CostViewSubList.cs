/*
 * Renders a cost as a list of item views, each showing what the player owns against what is
 * required and, when short, the fitbucks needed to close the gap. It can instead show a countdown
 * for a timed process. Outside code drives it through the lazily created Mediator: SetView with a
 * cost fills resourcesPanel, while SetView with a timed process switches to timerPanel and the
 * view's Update then ticks the timer text each frame. Hint requests from item views go through the
 * mediator's events and are re-raised on the view's own events, which Awake links.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class CostViewSubList : UIViewSubList<CostViewSubListItem>
    {
        /// <summary>
        /// Non-null only while a timer is shown; Update treats it as the signal to tick.
        /// </summary>
        private ITimedProcess timedProcess;
        public event System.Action<StorableType, RectTransform> onShowHintRequest;
        public event System.Action onHideTooltipRequest;
        private CostViewSubListMediator mediatorInstance;

        /// <summary>
        /// Created on first access and then reused, so Awake's subscriptions and later callers all
        /// see the same mediator.
        /// </summary>
        public CostViewSubListMediator Mediator =>
            mediatorInstance ?? (mediatorInstance = new CostViewSubListMediator(this));

        /// <summary>
        /// Nested so it can write the view's private timedProcess and call its private
        /// UpdateTimerView.
        /// </summary>
        public class CostViewSubListMediator
        {
            private readonly CostViewSubList view;
            public event System.Action<StorableType, RectTransform> onShowHintRequest;
            public event System.Action onHideTooltipRequest;

            public CostViewSubListMediator(CostViewSubList costViewSubList)
            {
                view = costViewSubList;
            }

            public void SetView(ITimedProcess timedProcess)
            {
                view.genericView.SetActive("resourcesPanel", false);
                view.genericView.SetActive("timerPanel", true);

                view.timedProcess = timedProcess;
                // Refreshing right away means the timer text is current before the first Update
                // tick.
                view.UpdateTimerView();
            }

            public void SetView(Cost cost, IPlayerProfileInteractionProvider profile)
            {
                view.genericView.SetActive("resourcesPanel", true);
                view.genericView.SetActive("timerPanel", false);

                // Clearing the process stops Update from ticking, or firing onTimerFinished, for a
                // timer set earlier.
                view.timedProcess = null;

                KeyValuePair<StorableType, int>[] ps = null;
                int count;
                // count is the number of slots: one per resource plus one for coins or bucks, so
                // ResourcesAndCoins with two resources gives 3. For None, CoinsOnly and BucksOnly,
                // ps stays null, and the loop below then never reaches the resource branch.
                switch (cost.type)
                {
                    case Cost.CostType.None:
                        count = 0;
                        break;
                    case Cost.CostType.CoinsOnly:
                        count = 1;
                        break;
                    case Cost.CostType.BucksOnly:
                        count = 1;
                        break;
                    case Cost.CostType.ResourcesOnly:
                        ps = cost.resources.ToArray();
                        count = cost.resources.Count;
                        break;
                    case Cost.CostType.ResourcesAndCoins:
                        ps = cost.resources.ToArray();
                        count = cost.resources.Count + 1;
                        break;
                    // Any other enum value throws rather than showing a partial cost.
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }

                view.UpdateItemsCount(count);
                // Old hint listeners are removed from every item before SetResource adds new ones,
                // so repeated SetView calls don't stack listeners on reused items.
                foreach (var item in view.items)
                {
                    item.ClearHintCallbacks();
                }

                // j indexes the resource array apart from the slot index i, because slot 0 holds
                // coins or bucks unless the cost is resources only. In the three-slot example,
                // slots 1 and 2 read ps[0] and ps[1].
                var j = 0;
                for (var i = 0; i < count; i++)
                {
                    var current = view[i];
                    if (cost.type != Cost.CostType.ResourcesOnly && i == 0)
                    {
                        if (cost.type == Cost.CostType.BucksOnly)
                        {
                            SetBucks(current, cost.value, profile);
                        }
                        else
                        {
                            SetCoins(current, cost.value, profile);
                        }
                    }
                    else
                    {
                        SetResource(current, ps[j], profile);
                        j++;
                    }
                }
            }

            private void SetResource(CostViewSubListItem itemView, KeyValuePair<StorableType, int> resource,
                IPlayerProfileInteractionProvider profile)
            {
                var playerResource = profile.storage.GetResourcesCount(resource.Key);
                var requiredResource = resource.Value;
                // The fitbucks cost is the unit price times the shortfall, clamped at zero. A unit
                // price of 3, a need of 10 and a holding of 4 gives 3 × 6 = 18; holding 12 gives
                // 0.
                var bucksNeeded = CurrencyExchange.PriceInFitbucks(resource.Key) *
                                  Mathf.Max(0, resource.Value - profile.storage.GetResourcesCount(resource.Key));

                var goalReached = playerResource >= requiredResource;

                // When the goal is met, the whole owned/required text uses the accent color. When
                // short, only the owned number is red and the rest uses the dark base color.
                var accentColor = goalReached ? "#B0E727FF" : "red";

                // Outline derives from Shadow, so the cast below reaches effectColor: black when
                // the goal is met, white when short.
                var effectColor = goalReached ? Color.black : Color.white;
                var text = goalReached
                    ? $"<color={accentColor}>{playerResource}/{requiredResource}</color>"
                    : $"<color=#333333><color={accentColor}>{playerResource}</color>/{requiredResource}</color>";

                ((Shadow) itemView.genericView.GetComponent<Outline>("itemCount")).effectColor = effectColor;
                itemView.genericView.SetSprite("itemIcon", Storable.GetIcon(resource.Key));
                itemView.genericView.SetText("itemCount", text);

                // Exactly one of the goal-reached and fitbucks-cost panels is visible.
                itemView.genericView.SetActive("goalReachedPanel", goalReached);
                itemView.genericView.SetActive("fitbucksCostPanel", !goalReached);
                itemView.genericView.SetText("fitbucksCostText", bucksNeeded.ToString());

                // The listeners capture the resource key and pass the item's transform, so a
                // tooltip can be placed at it. They raise the mediator's events, which the view
                // re-raises.
                itemView.startHint.AddListener(item =>
                {
                    onShowHintRequest?.Invoke(resource.Key, (RectTransform) item.transform);
                });
                itemView.endHint.AddListener(item => { onHideTooltipRequest?.Invoke(); });
            }

            private void SetBucks(UIGenericMonoBehaviour itemView, int count, IPlayerProfileInteractionProvider profile)
            {
                // The bucks icon is the first entry of the common icons array.
                var icon = SingletonResource<GUICollections>.instance.commonIcons.array[0];

                var goalReached = profile.fitBucks >= count;

                var effectColor = Color.white;
                // Bucks appear as a single number, not owned/required. The fitbucks cost text is
                // the full price either way; only the panel toggle depends on the balance.
                var text = $"<color=#333333>{count}</color>";

                ((Shadow) itemView.genericView.GetComponent<Outline>("itemCount")).effectColor = effectColor;
                itemView.genericView.SetSprite("itemIcon", icon);
                itemView.genericView.SetText("itemCount", text);

                itemView.genericView.SetActive("goalReachedPanel", goalReached);
                itemView.genericView.SetActive("fitbucksCostPanel", !goalReached);
                itemView.genericView.SetText("fitbucksCostText", count.ToString());
            }

            private void SetCoins(UIGenericMonoBehaviour itemView, int count, IPlayerProfileInteractionProvider profile)
            {
                var playerCoins = profile.coins;
                var requiredCoins = count;
                // The raw difference is converted without clamping. When the player has enough,
                // the result stays unseen because the cost panel is hidden below.
                var bucksNeeded = CurrencyExchange.CoinsToFitBucks(requiredCoins - playerCoins);

                var goalReached = playerCoins >= requiredCoins;

                var accentColor = goalReached ? "#B0E727FF" : "red";

                var effectColor = goalReached ? Color.black : Color.white;
                var text = goalReached
                    ? $"<color={accentColor}>{playerCoins}/{requiredCoins}</color>"
                    : $"<color=#333333><color={accentColor}>{playerCoins}</color>/{requiredCoins}</color>";

                ((Shadow) itemView.genericView.GetComponent<Outline>("itemCount")).effectColor = effectColor;
                itemView.genericView.SetSprite("itemIcon", SingletonResource<GUICollections>.instance.GetSpriteCoins());
                itemView.genericView.SetText("itemCount", text);

                itemView.genericView.SetActive("goalReachedPanel", goalReached);
                itemView.genericView.SetActive("fitbucksCostPanel", !goalReached);
                itemView.genericView.SetText("fitbucksCostText", bucksNeeded.ToString());

                // Only the coin slot sets a fixed font size on the count text.
                itemView.genericView.GetComponent<Text>("itemCount").fontSize = 40;
            }
        }

        /// <summary>
        /// Invoked once per timed process, when Update sees TimeLeft reach zero.
        /// </summary>
        public UnityEvent onTimerFinished = new UnityEvent();

        [UsedImplicitly]
        private void Awake()
        {
            // List items are placed under the resources panel's transform.
            itemsRoot = genericView.GetTransform("resourcesPanel", false);
            // Forwards the mediator's events to the view's own, so listeners can subscribe on the
            // view.
            Mediator.onShowHintRequest += (type, transform) => { onShowHintRequest?.Invoke(type, transform); };
            Mediator.onHideTooltipRequest += () => { onHideTooltipRequest?.Invoke(); };
        }

        [UsedImplicitly]
        private void Update()
        {
            if (timedProcess == null) return;

            UpdateTimerView();

            if (timedProcess.TimeLeft <= 0f)
            {
                // The process is nulled before invoking, so the event fires once and a listener
                // can start a new timer through SetView.
                timedProcess = null;
                onTimerFinished.Invoke();
            }
        }

        private void UpdateTimerView()
        {
            // With no process set, the text shows zero time.
            var ts = System.TimeSpan.FromSeconds(timedProcess?.TimeLeft ?? 0f);
            genericView.SetText("timeText", PrintHelper.GetTimeString(ts));
        }
    }
}
