/*
 * Connects fruit tree data to the juice bar's tree actors and keeps their display mode in step
 * with room changes. Init and update calls look up an actor by tree name in the inherited actors
 * dictionary and forward the values to it. Room events from clubInteractionProvider trigger a
 * display mode refresh, but only when they name the juice bar room.
 */
using System;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.Actors;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades {    
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Juice Bar Demo")]
    [DisallowMultipleComponent]
    public class PresentationJuiceBarDemo : PresentationJuiceBarBase {
        protected override void Start() {
            base.Start();
            // The handlers are attached only after base.Start, so room events raised before this
            // component starts are never seen here.
            clubInteractionProvider.onRoomActivatedEvent += OnRoomActivatedEvent;
            clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            // Detaching stops the provider from calling handlers on a destroyed component;
            // clubInteractionProvider must still be non-null at this point.
            clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivatedEvent;
            clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
        }

        /// <summary>
        /// Trees are matched to actors by name; a missing actor is logged and skipped instead of
        /// throwing.
        /// </summary>
        public override void InitTree(string name, bool unlocked, bool canUnlock,
            int unlockLevel, Cost unlockCost, int numFruits,
            int maxFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft) {
            IFruitTreeActor actor;
            if (actors != null && actors.TryGetValue(name, out actor)) {
                // The actor receives this facade as its owner together with the room's current
                // conductor and display mode, so it starts out matching the room.
                actor.Init(this, juiceBarRoomView.RoomConductor, juiceBarRoomView.ActorsDisplayMode,
                    unlocked, canUnlock, unlockLevel, unlockCost, numFruits,
                    maxFruits, regenTotalTime, regenNextTimeLeft);
            }
            else {
                Debug.LogWarningFormat("There's no Juice Bar tree actor with a name '{0}' in a RoomObject of JuiceBar.", name);
            }
        }

        /// <summary>
        /// This uses the same name lookup and warning as InitTree but forwards only the changeable
        /// state; unlock level, unlock cost and max fruits are not sent again.
        /// </summary>
        public override void UpdateFruitTree(string name, bool unlocked, bool canUnlock, int numFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft) {
            IFruitTreeActor actor;
            if (actors != null && actors.TryGetValue(name, out actor)) {
                actor.UpdateState(unlocked, canUnlock, numFruits, regenTotalTime, regenNextTimeLeft);
            }
            else {
                Debug.LogWarningFormat("There's no Juice Bar tree actor with a name '{0}' in a RoomObject of JuiceBar.", name);
            }
        }
        
        /// <summary>
        /// Null means no drag cursor is shown for any tree here.
        /// </summary>
        public override GameObject GetCursorObject(IFruitTreeActor actor) {
            return null;
        }

        /// <summary>
        /// Both activation and deactivation refresh how the actors are drawn, but only for the
        /// juice bar room.
        /// </summary>
        private void OnRoomActivatedEvent(string roomName) {
            // The null check ignores events that arrive before the room view is assigned, and
            // events naming any other room do nothing.
            if (juiceBarRoomView != null && roomName == juiceBarRoomView.RoomName) {
                UpdateActorsDisplayMode(roomName);
            }
        }

        private void OnRoomDeactivatedEvent(string roomName) {
            if (juiceBarRoomView != null && roomName == juiceBarRoomView.RoomName) {
                UpdateActorsDisplayMode(roomName);
            }
        }    
    }
}
