/*
 * Drives an offer through its states with triggers. Start subscribes by current state: a Waiting
 * offer listens to its conditions, an Activated one to its limit. When every condition has fired,
 * the offer raises ActivationRequested and waits for ApproveActivation. Expiry of the limit moves
 * it to Outdated and Purchase moves it to Purchased, and both raise OfferComplete. Each state
 * change is also sent out through the injected signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using UnityEngine;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Logic.Common.Triggers;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public abstract class SpecialOfferBase
    {
        #region Settings

        public abstract string Id { get; }
        public abstract OfferType Type { get; }
        public abstract string MaxVersion { get; }
        public abstract string MinVersion { get; }
        public abstract Trigger Limit { get; }
        public abstract List<Trigger> Conditions { get; }

        #endregion

        #region Injection

        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject]
        public SpecialOfferStateChanged SpecialOfferStateChanged { get; set; }

        [Inject]
        public IIapStore IapStore { get; set; }

        #endregion

        public SpecialOfferState State { get; private set; }
        public bool IsActive { get { return State == SpecialOfferState.Activated; } }
        public bool IsSuspended { get { return State == SpecialOfferState.Suspended; } }

        public bool IsAvailableForThisBuild
        {
            get
            {
                // Example: if the build version is 1.5.0 and MaxVersion is "1.4.0", the offer is
                // unavailable; a null bound is not checked.
                var version = new ExtendedVersion(Application.version).ToVersion();

                if (MaxVersion != null && (version > new Version(MaxVersion)))
                    return false;

                if (MinVersion != null && (version < new Version(MinVersion)))
                    return false;

                return true;
            }
        }

        public event Action<SpecialOfferBase> ActivationRequested;
        public event Action<SpecialOfferBase> OfferComplete;

        protected SpecialOfferBase(SpecialOfferState state)
        {
            State = state;
        }

        /// <summary>
        /// Event raisers check for null so an offer with no subscribers can still change state.
        /// </summary>
        protected void InvokeActivationRequested()
        {
            if (ActivationRequested != null)
            {
                ActivationRequested.Invoke(this);
            }
        }

        protected void InvokeOfferComplete()
        {
            if (OfferComplete != null)
            {
                OfferComplete.Invoke(this);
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

        public void Purchase()
        {
            Limit.Dispose();
            ChangeState(SpecialOfferState.Purchased);
            InvokeOfferComplete();
        }

        public void Start()
        {
            OnStateChanged();
        }

        private void OnStateChanged()
        {
            // Other states subscribe to nothing, so Purchased or Outdated offers stay idle after
            // Start.
            if (State == SpecialOfferState.Waiting)
            {
                SubscribeTo(Conditions, OnConditionTriggered);
            }
            else if (State == SpecialOfferState.Activated)
            {
                SubscribeTo(new List<Trigger> { Limit }, OnLimitExceeded);
            }
        }

        private void ChangeState(SpecialOfferState state)
        {
            // State is set before subscribing and dispatching, so signal listeners and any trigger
            // that fires during Check see the new state.
            State = state;

            OnStateChanged();

            SpecialOfferStateChanged.Dispatch(this, State);
        }

        private void OnConditionTriggered()
        {
            // Each condition calls this as it fires; only the call that finds all of them
            // triggered goes on.
            var allConditionsTriggered = Conditions.All(trigger => trigger.HasTriggered);
            if (!allConditionsTriggered)
            {
                return;
            }

            // Triggers are disposed and unsubscribed first so no later firing requests activation
            // again.
            foreach (var trigger in Conditions)
            {
                trigger.Dispose();
                trigger.Triggered -= OnConditionTriggered;
            }

            InvokeActivationRequested();
        }

        private void OnLimitExceeded()
        {
            Limit.Dispose();
            Limit.Triggered -= OnLimitExceeded;

            ChangeState(SpecialOfferState.Outdated);
            InvokeOfferComplete();
        }

        private void SubscribeTo(List<Trigger> triggers, Action onTriggered)
        {
            foreach (var trigger in triggers)
            {
                // Every trigger is prepared and subscribed before any is checked, so one that is
                // already satisfied fires into a complete set of handlers.
                trigger.Prepare(Binder);
                trigger.Triggered += onTriggered;
            }

            triggers.ForEach(trigger => trigger.Check());
        }

        public void Dispose()
        {
            foreach (var trigger in Conditions)
            {
                trigger.Reset();
            }

            Limit.Reset();
        }
    }
}
