/*
 * Drives the tree object. Once a second it asks the injected provider for a handler. When the
 * handler's type changes, it wires the handler up, sets the jump animation and replaces the
 * overhead icon. Clicks on the icon refresh the state and go to the handler. On game start it
 * replays previously collected gifts through the restorer FSM. Handlers call back into
 * GiveAvailableGifts, GiveFriendGift and FetchGift, which drive the spawner FSM and a queue of
 * gifts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.InspectorHelpers;
using JetBrains.Annotations;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    /// <summary>
    /// Inspector pairing of an icon kind with the prefab shown for it; UpdateState uses the first
    /// entry whose State matches.
    /// </summary>
    [Serializable]
    public class TreeStateOverheadIcon {
        public XmasTreeIcon State;
        public OverheadUIIcon Prefab;
    }

    public class TreeView : strange.extensions.mediation.impl.View {
        [SerializeField] [EditorAssigned] public Transform iconAnchor;

        [SerializeField, EditorAssigned] protected PlayMakerFSM giftSpawner;
        [SerializeField] [EditorAssigned] protected PlayMakerFSM giftRestorer;
        [SerializeField] [EditorAssigned] protected Animator treeAnimator;

        /// <summary>
        /// Needs an entry for every icon kind except NoIcon that a handler can return, because
        /// First throws when nothing matches.
        /// </summary>
        [ReorderableList] [SerializeField] [EditorAssigned] protected List<TreeStateOverheadIcon> overheadIcons;

        private TreeHandler currentHandler;
        /// <summary>
        /// Queue that GiveAvailableGifts fills and FetchGift drains from the front.
        /// </summary>
        private List<Gift> availableGifts = new List<Gift>();

        public OverheadIconInstanceHolder<OverheadUIIcon> iconHolder { get; private set; }

        [Inject] public GameStarted GameStarted { get; set; }
        [Inject] public WindowWithOptionsRequest WindowRequestSignal { get; set; }
        [Inject] public TreeHandlerProvider TreeHandlerProvider { get; set; }
        [Inject] public IXmasLogic XmasLogic { get; set; }
        [Inject] public XmasConfig XmasConfig { get; set; }
        [Inject] public XmasTimeline XmasTimeline { get; set; }

        [Inject] public IAnalytics Analytics { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        protected override void Start() {
            base.Start();

            GameStarted.AddOnce(OnGameStarted);
            StartCoroutine(StateCheck());
        }

        private void OnGameStarted(bool isInitialSave) {
            List<GiftPlacingOptions> alreadyCollectedGifts = XmasLogic.GetAllCollectedGifts();
            if (!alreadyCollectedGifts.Any())
                return;

            if (!XmasTimeline.ItsTimeToShowXmasTreeAndSanta)
                return;
            
            FsmVariables fsmVariables = giftRestorer.FsmVariables;
            fsmVariables.GetFsmInt("GiftToRestore").Value = alreadyCollectedGifts.Count;
            
            // Writes each gift's position, rotation and view id into the same index of three
            // parallel FSM arrays, capped at GiftsLimit, so those arrays need at least that many
            // slots; with 3 gifts and a limit of 10, indices 0 to 2 are written.
            for (int i = 0; i < Mathf.Min(alreadyCollectedGifts.Count, XmasConfig.GiftsLimit); i++) {
                GiftPlacingOptions giftPlacingConfig = alreadyCollectedGifts[i];
                fsmVariables.GetFsmArray("GiftPosV3Array").Values[i] = giftPlacingConfig.Position;
                fsmVariables.GetFsmArray("GiftRotV3Array").Values[i] = giftPlacingConfig.Rotation;
                fsmVariables.GetFsmArray("GiftType").Values[i] = giftPlacingConfig.ViewId;
            }
            
            // RESTORE is sent only after the arrays are filled, so the FSM reads complete data.
            giftRestorer.SendEvent("RESTORE");
        }

        private IEnumerator StateCheck() {
            // Polls once per second while the object exists, so a change such as a new period
            // starting shows up within about a second.
            while (gameObject) {
                UpdateState();
                yield return new WaitForSeconds(1);
            }
        }

        private void UpdateState() {
            TreeHandler newTreeHandler = TreeHandlerProvider.GetHandler();

            // Handlers compare by type, so the fresh instance the provider returns on each poll is
            // ignored unless its class differs. On the first poll currentHandler is null, which
            // counts as a change.
            if (newTreeHandler.Equals(currentHandler))
                return;

            currentHandler = newTreeHandler;
            // Dependencies are set here because handlers use them in TapOnTree.
            currentHandler.TreeView = this;
            currentHandler.XmasLogic = XmasLogic;
            currentHandler.WindowRequestSignal = WindowRequestSignal;

            treeAnimator.SetBool("PineTreeJump", currentHandler.TreeShouldJump);

            XmasTreeIcon iconType = currentHandler.OverheadIconType;
            // The old icon is cleared even when the new state has no icon.
            iconHolder?.Cleanup();

            if (iconType == XmasTreeIcon.NoIcon)
                return;

            OverheadUIIcon iconPrefab = overheadIcons.First(icon => icon.State == iconType).Prefab;
            OverheadIconInstanceHolder<OverheadUIIcon> iconInstanceHolder = new OverheadIconInstanceHolder<OverheadUIIcon>(iconPrefab);

            iconInstanceHolder.icon.worldPositionProvider =
                new FixedWorldPositionProvider(iconAnchor.position, true);

            // The icon's button sends clicks to TapOnTree.
            iconInstanceHolder.instance.gameObject.GetComponent<UnityEngine.UI.Button>().onClick
                .AddListener(TapOnTree);

            iconInstanceHolder.instance.gameObject.SetActive(true);

            // Pops the icon in from zero to full scale over half a second.
            LeanTween.scale(iconInstanceHolder.instance.gameObject, Vector3.one, 0.5f)
                .setFrom(Vector3.zero)
                .setEase(LeanTweenType.easeOutBack);

            iconHolder = iconInstanceHolder;
            // Handlers such as the collect handler use Icon to shrink and destroy the icon on tap.
            currentHandler.Icon = iconInstanceHolder.icon;
        }

        public void TapOnTree() {
            // State is refreshed first so the tap goes to the handler for the current time and
            // data, not to one that may be up to a second old.
            UpdateState();
            currentHandler.TapOnTree();
        }

        public void GiveAvailableGifts() {
            // Replaces the queue with the gifts available now and asks the spawner for that many;
            // FetchGift then hands them out one per call.
            availableGifts = XmasLogic.GetAvailableGifts();
            giftSpawner.FsmVariables.GetFsmInt("AddGift").Value = availableGifts.Count;
            giftSpawner.SendEvent("ADD N GIFTS");

            Analytics.GameEvent("ChristmasCollectGift",
                new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("GiftsAmount", availableGifts.Count));
        }




        public Gift FetchGift() {
            // Returns null once the queue is empty; after GiveAvailableGifts queues 2 gifts, the
            // third call returns null.
            if (!availableGifts.Any())
                return null;

            Gift firstGift = availableGifts.First();
            availableGifts.RemoveAt(0);
            return firstGift;
        }

        public void GiveFriendGift() {
            // Adds one gift through the spawner without touching the queue.
            giftSpawner.SendEvent("ADD GIFT");
            Analytics.GameEvent("ChristmasSendGift");
        }


        protected override void OnDestroy() {
            base.OnDestroy();
            // Removes the game-start listener in case the signal never fired before the object was
            // destroyed.
            GameStarted?.RemoveListener(OnGameStarted);
        }
    }
}
