/*
 * Tracks one special offer through its states. While Waiting it listens to its condition triggers
 * and asks for activation once all have fired. Once Activated it watches a time limit that moves
 * it to Outdated, and Purchase moves it to Purchased. Each state change re-runs subscription
 * through OnStateChanged and is broadcast by the injected signal. Injection must come before
 * Start, ShopItem or any state change, because triggers are prepared with the injected binder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Factories;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Common.Triggers;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;


namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOffer
    {
        [Inject]
        public IInjectionBinder Binder { get; set; }
        
        [Inject]
        public SpecialOfferStateChanged SpecialOfferStateChanged { get; set; }
        
        [Inject]
        public IInAppStore InAppStore { get; set; }

        public SpecialOfferState State { get; private set; }
        public SpecialOfferInfo Info => info;

        private SpecialOfferInfo info;

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event Action<SpecialOffer> ActivationRequested = o => { };
        public event Action<SpecialOffer> OfferComplete = o => { };

        public string Id => info.Id;
        public string InAppId => info.InAppId;
        public OfferType Type => Info.Type;
        public bool IsActive => State == SpecialOfferState.Activated;
        public bool IsSuspended => State == SpecialOfferState.Suspended;

        public SpecialOffer(SpecialOfferInfo info, SpecialOfferState state)
        {
            this.info = info;
            State = state;
        }
        
        /// <summary>
        /// A null bound is ignored. For example, with app version 1.4.2 and MinVersion 1.5, the
        /// minor part 4 is below 5, so the offer is reported unavailable.
        /// </summary>
        public bool IsAvailableForThisBuild
        {
            get
            {
                Version appVersion = new Version(Application.version);
                
                if (info.MaxVersion != null && appVersion > new Version(info.MaxVersion))
                    return false;

                if (info.MinVersion != null && appVersion < new Version(info.MinVersion))
                    return false;

                return true;
            }
        }
        
        public OfferShopItem ShopItem
        {
            get
            {
                // Returns null when the store has no product info for the in-app id; the provider
                // drops such offers.
                if (!InAppStore.GetProductInfo(InAppId, out var productInfo))
                    return null;
                
                return new OfferShopItem(this, productInfo);
            }
        }
        
        public void ApproveActivation()
        {
            ChangeState(SpecialOfferState.Activated);
        } 
        
        public void Suspend()
        {
            
        }

        public void Unsuspend()
        {

        }

        /// <summary>
        /// The limit is disposed first. Purchased has no case in OnStateChanged, so no triggers are
        /// subscribed afterwards.
        /// </summary>
        public void Purchase()
        {
            info.Limit.Dispose();
            ChangeState(SpecialOfferState.Purchased);
            
            OfferComplete(this);
        }
        
        /// <summary>
        /// Progress is copied into the new triggers before info is replaced, since the old triggers
        /// are reachable only through info. Each new condition searches the whole old condition
        /// list.
        /// </summary>
        public void UpdateInfo(SpecialOfferInfo updatedInfo)
        {
            foreach (Trigger newTrigger in updatedInfo.Conditions)
                newTrigger.ImportProgressFrom(info.Conditions);

            updatedInfo.Limit.ImportProgressFrom(new List<Trigger> {info.Limit});
            
            info = updatedInfo;
        }

        public SpecialOfferSaveData Save()
        {
            return new SpecialOfferSaveData
            {
                OfferInfo = info,
                State = State
            };
        }
        
        /// <summary>
        /// Subscribes according to the state the offer was created with, so a restored Activated
        /// offer resumes watching its limit.
        /// </summary>
        public void Start()
        {
            OnStateChanged();
        }

        private void OnStateChanged()
        {
            switch (State)
            {
                case SpecialOfferState.Waiting:
                    SubscribeTo(info.Conditions, OnConditionTriggered);
                    break;

                case SpecialOfferState.Activated:
                    SubscribeTo(new List<Trigger> {info.Limit}, OnLimitExceeded);
                    break;
            }
        }
        
        /// <summary>
        /// State is set before OnStateChanged so the switch sees the new value, and the signal is
        /// dispatched only after subscriptions are in place.
        /// </summary>
        private void ChangeState(SpecialOfferState state)
        {
            State = state;
            OnStateChanged();
            
            SpecialOfferStateChanged.Dispatch(this, State);
        }
        
        /// <summary>
        /// Runs on every condition trigger. With three conditions, the first two calls find one
        /// still untriggered and do nothing.
        /// </summary>
        private void OnConditionTriggered()
        {
            if (info.Conditions.All(trigger => trigger.HasTriggered))
            {
                foreach (Trigger t in info.Conditions)
                {
                    t.Dispose();
                    t.Triggered -= OnConditionTriggered;
                }
                
                ActivationRequested(this);
            }
        }

        private void OnLimitExceeded()
        {
            info.Limit.Dispose();
            info.Limit.Triggered -= OnLimitExceeded;
            
            ChangeState(SpecialOfferState.Outdated); 

            OfferComplete(this);
        }

        /// <summary>
        /// Every trigger is prepared and subscribed before any is checked, so a trigger already met
        /// at check time reaches a handler with the rest already wired.
        /// </summary>
        private void SubscribeTo(List<Trigger> triggers, Action onTriggered)
        {
            foreach (Trigger trigger in triggers)
            {
                trigger.Prepare(Binder);
                trigger.Triggered += onTriggered;
            }
            
            triggers.ForEach(trigger => trigger.Check());
        }
        
        public void Dispose()
        {
            foreach (Trigger trigger in info.Conditions)
                trigger.Reset();
            
            info.Limit.Reset();
        }
    }
}
