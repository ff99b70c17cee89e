/*
 * Presents a fruit tree by mirroring game state (unlock status, fruit counts and regeneration
 * timing) into fields and driving a PlayMaker FSM found in the object's hierarchy. Init stores
 * that state, feeds the prefabs and the sprite to the FSM, and schedules a reset. Later
 * UpdateState calls compare incoming values with the stored ones to plant the tree, add fruit or
 * collect it. The FSM's Busy bool coordinates this: each coroutine waits a frame, waits while Busy
 * is set where it checks for it, sets Busy itself, and then sends one FSM event. Selecting the
 * tree attaches a cursor obtained from the shared data provider.
 */
namespace GalraLio.MyGym.View.Actors
{
    using MyGym.Data;
    using Events;
    using UI.HUD;
    using Rooms;
    using System;
    using System.Collections;
    using UnityEngine;

    [AddComponentMenu("Kingdom/View/Actors/Fruit Tree Actor")]
    [DisallowMultipleComponent]
    public class FruitTreeActor : Actor<string>, IFruitTreeActor, IFruitTreeActorEvents
    {
        #region Fields

        [SerializeField]
        protected Sprite fruitTypeSprite;
        [SerializeField]
        protected GameObject fruitPrefab;
        [SerializeField]
        protected GameObject treePrefab;

        protected bool unlocked = false;
        protected bool canUnlock = false;
        protected int unlockLevel = 0;
        protected Cost unlockCost;
        protected int numFruits = 0;
        protected int maxFruits = 0;
        protected TimeSpan regenTotalTime = TimeSpan.Zero;
        /// <summary>
        /// An absolute UTC time, computed as the current time plus the remaining span; for example,
        /// 90 seconds left gives now plus 90 seconds.
        /// </summary>
        protected DateTime regenEndNextTime;
        /// <summary>
        /// Stays null until Init finds an FSM. The accessors below fall back to fixed values while
        /// it is null.
        /// </summary>
        protected PlayMakerFSM fsm = null;
        protected GameObject assignedCursor = null;

        #endregion Fields

        #region Implementation

        #region IFruitTreeActor

        bool IFruitTreeActor.unlocked => unlocked;
        bool IFruitTreeActor.canUnlock => canUnlock;
        int IFruitTreeActor.unlockLevel => unlockLevel;
        Cost IFruitTreeActor.unlockCost => unlockCost;
        int IFruitTreeActor.numFruits => numFruits;
        int IFruitTreeActor.maxFruits => maxFruits;
        TimeSpan IFruitTreeActor.regenTotalTime => regenTotalTime;
        DateTime IFruitTreeActor.regenEndNextTime => regenEndNextTime;
        Sprite IFruitTreeActor.fruitTypeSprite => fruitTypeSprite;

        #endregion IFruitTreeActor

        /// <summary>
        /// Reports busy when there is no FSM, and setting it then does nothing.
        /// </summary>
        public bool isBusy
        {
            get => fsm != null ? fsm.FsmVariables.GetFsmBool("Busy").Value : true;
            set
            {
                if (fsm != null)
                    fsm.FsmVariables.GetFsmBool("Busy").Value = value;
            }
        }

        /// <summary>
        /// The fruit count the FSM currently shows. It can lag behind numFruits while animations
        /// catch up, and it is 0 without an FSM.
        /// </summary>
        private int realFruitsCount => fsm != null ? fsm.FsmVariables.GetFsmInt("FruitCount").Value : 0;

        #endregion Implementation

        #region Public

        void IFruitTreeActor.Init(IFruitTreeActorSharedDataProvider sharedDataProvider, RoomConductor roomConductor,
            DisplayMode displayMode, bool unlocked, bool canUnlock, int unlockLevel, Cost unlockCost,
            int numFruits, int maxFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft)
        {
            // The tree's id passed to the base Init is its GameObject name.
            this.Init(sharedDataProvider, this.gameObject.name, roomConductor, displayMode, false);

            this.unlocked = unlocked;
            this.canUnlock = canUnlock;
            this.unlockLevel = unlockLevel;
            this.unlockCost = unlockCost;
            this.numFruits = numFruits;
            this.maxFruits = maxFruits;
            this.regenTotalTime = regenTotalTime;
            this.regenEndNextTime = DateTime.UtcNow + regenNextTimeLeft;

            // GetComponentInChildren also checks this GameObject itself. Without an FSM, the tree
            // keeps its data but nothing is animated.
            fsm = this.gameObject.GetComponentInChildren<PlayMakerFSM>();
            if (fsm != null)
            {
                fsm.enabled = true;
                fsm.FsmVariables.GetFsmGameObject("FruitPrefab").Value = fruitPrefab;
                fsm.FsmVariables.GetFsmGameObject("TreePrefab").Value = treePrefab;
                fsm.FsmVariables.GetFsmObject("TreeIconSprite").Value = fruitTypeSprite;

                // A reset is sent, and for unlocked trees the saved fruit count is restored
                // afterwards.
                StartCoroutine(ResetAndSaveRestoreJob(unlocked));
            }
        }

        void IFruitTreeActor.UpdateState(bool unlocked, bool canUnlock,
            int numFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft)
        {
            // The incoming values are compared with the stored ones before the fields are
            // overwritten below, so this order matters. A locked-to-unlocked change plants the
            // tree. For an unlocked tree, going from 2 to 3 fruits starts regeneration, going from
            // 3 to 1 collects, and an equal count does nothing.
            if (this.unlocked == false && unlocked == true)
            {
                StartCoroutine(PlantTreeJob());
            }
            else if (unlocked)
            {
                if (numFruits > this.numFruits)
                {
                    StartRegenJob();
                }
                else if (numFruits < this.numFruits)
                {
                    // A running regen loop is cancelled before the collect job is started.
                    StopRegenJob();
                    StartCollectJob();
                }
            }

            this.unlocked = unlocked;
            this.canUnlock = canUnlock;
            this.numFruits = numFruits;
            this.regenTotalTime = regenTotalTime;
            this.regenEndNextTime = DateTime.UtcNow + regenNextTimeLeft;
        }

        public override void SetSelection(bool selected)
        {
            if (selected)
            {
                ShowSelectionCursor();

                GalraLio.MyGym.View.Sound.instance.VisitorSelect(1f);
            }
            else
            {
                HideSelectionCursor();
            }

            // Brings the overhead icon to the front while the tree is selected.
            if(currentOverheadUIIcon != null)
                currentOverheadUIIcon.FrontIcon = selected;
        }

        #endregion Public

        #region Private

        private void StartRegenJob()
        {
            // At most one regen coroutine runs at a time. RegenJob clears the handle when it ends,
            // so a later call can start a new one.
            if (regenJob == null)
            {
                regenJob = RegenJob();
                StartCoroutine(regenJob);
            }
        }

        private void StopRegenJob()
        {
            if (regenJob != null)
            {
                StopCoroutine(regenJob);
                regenJob = null;
            }
        }

        private void StartCollectJob()
        {
            if (collectJob == null)
            {
                collectJob = CollectJob();
                StartCoroutine(collectJob);
            }
        }

        /// <summary>
        /// FullReset is sent one frame after the call. For unlocked trees, the fruit count is
        /// written into the FSM one frame later and then SaveRestore is sent.
        /// </summary>
        private IEnumerator ResetAndSaveRestoreJob(bool unlocked)
        {
            yield return null;

            isBusy = true;
            fsm.SendEvent("FullReset");

            if (unlocked)
            {
                yield return null;

                isBusy = true;
                fsm.FsmVariables.GetFsmInt("FruitCount").Value = numFruits;
                fsm.SendEvent("SaveRestore");
            }
        }

        private IEnumerator PlantTreeJob()
        {
            yield return null;

            isBusy = true;
            fsm.SendEvent("PlantTree");
        }

        private IEnumerator regenJob = null;

        /// <summary>
        /// Example: with numFruits 3 and an FSM showing 1, the loop sends AddFruit each time the
        /// FSM is idle, until the FSM count reaches 3.
        /// </summary>
        private IEnumerator RegenJob()
        {
            yield return null;

            while (realFruitsCount < numFruits)
            {
                if (isBusy)
                {
                    // The count is checked again after waiting, because it may already have caught
                    // up. Setting Busy before sending makes the next iteration wait for this
                    // animation to finish.
                    yield return new WaitWhile(() => isBusy);
                }

                if (realFruitsCount >= numFruits)
                    break;

                isBusy = true;
                fsm.SendEvent("AddFruit");
            }

            // Clearing the handle allows StartRegenJob to start a new loop.
            regenJob = null;
        }

        private IEnumerator collectJob = null;

        private IEnumerator CollectJob()
        {
            yield return null;

            if (isBusy)
            {
                yield return new WaitWhile(() => isBusy);
            }
            // Example: the FSM shows 5 while numFruits is 2, so CollectDelta is 3. If delta is
            // zero or negative, no event is sent.
            var delta = realFruitsCount - numFruits;
            if (delta > 0)
            {
                isBusy = true;
                fsm.FsmVariables.GetFsmInt("CollectDelta").Value = delta;
                fsm.SendEvent("CollectFruits");
            }

            collectJob = null;
        }

        private void ShowSelectionCursor()
        {
            if (assignedCursor == null)
            {
                // The cast assumes the provider stored by the base class implements
                // IFruitTreeActorSharedDataProvider. If no cursor is returned, the tree stays
                // without one.
                var cursorObj = ((IFruitTreeActorSharedDataProvider)this.sharedDataProvider).GetCursorObject(this);
                if (cursorObj != null)
                {
                    // Passing false keeps the cursor's local transform, so it sits relative to the
                    // tree.
                    cursorObj.transform.SetParent(this.transform, false);
                    cursorObj.SetActive(true);
                    assignedCursor = cursorObj;
                }
            }
        }

        private void HideSelectionCursor()
        {
            if (assignedCursor != null)
            {
                // If a RememberParent is present, the cursor goes back to its earlier parent
                // before being deactivated. Clearing the handle lets the next selection request a
                // cursor again.
                var needParentBack = assignedCursor.GetComponent<MyGym.View.Actions.RememberParent>();
                if (needParentBack != null)
                    needParentBack.ResetParent(false);
                assignedCursor.SetActive(false);
                assignedCursor = null;
            }
        }

        #endregion Private
    }
}
