/*
 * A Christmas tutorial about sending gifts to friends, driven by the shared
 * FriendsGiftsTutorialStage. Outside main mode it flies to the tree, routes a tap on the tree icon
 * through the tutorial, holds the camera for a delay of 4, and then marks the stage
 * DemoModePartComplete. If the tree or its icon is missing, it only marks that stage. In main mode
 * with stage Initial, Santa messages lead the player to open the friends window, wait for friend
 * entries to appear, and highlight the leftmost one. A gym switch then sets InitialPartComplete.
 * In main mode with any other stage, a single step dispatches SaveEnabled.
 */
using System.Linq;
using GalraLio.MyGym.Addons.Xmas.Logic;
using GalraLio.MyGym.Addons.Xmas.Tree;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Logger;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Friends;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.Addons.Xmas.Tutorial
{
    public class TutorSequenceXmasFriendsGifts : TutorSequenceBase
    {
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }
        [Inject] public TreeHandlerProvider TreeHandlerProvider { get; set; }

        /// <summary>
        /// Dispatched with SaveBehaviour.SaveEnabled by the "Final Dummy" step.
        /// </summary>
        [Inject] public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }

        /// <summary>
        /// Signal that is listened to only during the "Go to Lina" step; any dispatch ends that
        /// step through OnGymSwitch.
        /// </summary>
        [Inject] public SwitchToAnotherGym SwitchToAnotherGym { get; set; }
        [Inject] public XmasConfig Config { get; set; }


        private TreeView christmasTreeView;
        private Button overheadUIButton;
        /// <summary>
        /// Stores the tree icon's click event while the tutorial's own event replaces it, until
        /// OnClickTreeIcon restores it.
        /// </summary>
        private Button.ButtonClickedEvent originalOnClick;

        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        /// <summary>
        /// Fired after the delay in the "Show present" step.
        /// </summary>
        private readonly UnityEvent presentStageFinished = new UnityEvent();
        /// <summary>
        /// Fired by OnGymSwitch to end the "Go to Lina" step.
        /// </summary>
        private readonly UnityEvent onGoToFriendClicked = new UnityEvent();

        private readonly UnityEvent treeClicked = new UnityEvent();

        public override string ID
        {
            get { return "TutorSequenceXmasFriendsGifts_2017"; }
        }

        public override bool IsNeeded
        {
            // Because || binds tighter than ?:, the conditional tests the whole
            // (!ItsTimeToPresentChristmassTreeTutorial || !IsInMainMode) expression.
            get
            {
                // Outside the tree-tutorial period or outside main mode, it is needed only once
                // the initial part is complete. Otherwise it needs the minimum level, a finished
                // tree tutorial, and a stage of Initial or DemoModePartComplete.
                return
                    !Timeline.ItsTimeToPresentChristmassTreeTutorial ||
                    !Game.IsInMainMode
                        ? XMasTutorialSharedState.FriendsGiftsTutorialStage ==
                            FriendsGiftsTutorialStage.InitialPartComplete
                        : PlayerProfile.level >= Config.MinLevelToParticipate &&
                          Logic.IsTutorialFinished<TutorSequenceXmasTree>() &&
                          (XMasTutorialSharedState.FriendsGiftsTutorialStage ==
                            FriendsGiftsTutorialStage.Initial ||
                            XMasTutorialSharedState.FriendsGiftsTutorialStage ==
                            FriendsGiftsTutorialStage.DemoModePartComplete);
            }
        }

        public override bool NeedBlockGameSave { get { return true; } }

        public override bool IsRepeatable { get { return false; } }

        public override bool NeedBlockHUD { get { return true; } }

        /// <summary>
        /// No save is attempted on completion; in main mode a stage other than Initial re-enables
        /// saving through the "Final Dummy" step.
        /// </summary>
        public override bool TryToSaveAfterCompletion { get { return false; } }


        public override bool Init()
        {
            if (!base.Init())
                return false;

            // A missing TreeView makes Init fail, so Start is not expected to find
            // christmasTreeView null.
            christmasTreeView = Object.FindObjectOfType<TreeView>();
            return christmasTreeView != null;
        }

        public override void Start()
        {
            // With Initial the visit-a-friend walkthrough is built; any other stage in main
            // mode gets only the step that re-enables saving.
            if (Game.IsInMainMode)
            {
                if (XMasTutorialSharedState.FriendsGiftsTutorialStage ==
                    FriendsGiftsTutorialStage.Initial)
                {
                    AddStep()
                        .DebugName("Greeting 1")
                        .ShowTutorialMessage(string.Empty, Loc.Get("SantaPopupSendGift1"),
                            XMasTutorialSharedState.SantaTutorialMessagePortrait);

                    // Do installs LockScroll options on the friends HUD button and enables it;
                    // DoAtFinish removes both. The scroll lock therefore only affects the window
                    // opened during this step. The step ends when the friends window's
                    // OnShowHandler fires.
                    AddStep()
                        .DebugName("Open friends window")
                        .ShowTutorialMessage(Loc.Get("SantaPopupSendGift2"), false,
                            XMasTutorialSharedState.SantaTutorialMessagePortrait)
                        .ShowOverheadArrowAt(() => Presenter.gui.hud.Get<FriendsHudButton>().transform,
                            new Vector3(175f, 77f, 0), new Vector3(0, 0, 270))
                        .ShowRect(() => (RectTransform) Presenter.gui.hud.Get<FriendsHudButton>().transform)
                        .LockCameraForStep()
                        .Until(Presenter.gui.friends.OnShowHandler)
                        .Do
                        (
                            () =>
                            {
                                Presenter.gui.hud.Get<FriendsHudButton>().Options = new FriendWindowOptions
                                {
                                    LockScroll = true
                                };

                                Presenter.SetFriendsButtonActive(true);
                            }
                        )
                        .DoAtFinish
                        (
                            () =>
                            {
                                Presenter.SetFriendsButtonActive(false);
                                Presenter.gui.hud.Get<FriendsHudButton>().Options = null;
                            }
                        );

                    // The empty Do leaves the step to the Until predicate, which polls until at
                    // least one FriendView exists. The block rect covers the screen while the
                    // window loads.
                    AddStep()
                        .DebugName("Waiting for Friends Window to load")
                        .Do(() => { })
                        .ShowBlockRect()
                        .Until(() => GetLinaRect() != null);

                    // Subscribe adds the gym-switch listener when the step starts and removes it
                    // when the step ends, so gym switches at other times do not raise
                    // onGoToFriendClicked.
                    AddStep()
                        .DebugName("Go to Lina")
                        .ShowRect(GetLinaRect)
                        .Subscribe
                        (
                            () => { SwitchToAnotherGym.AddListener(OnGymSwitch); },
                            () => { SwitchToAnotherGym.RemoveListener(OnGymSwitch); }
                        )
                        .Until(onGoToFriendClicked)
                        .DoAtFinish
                        (
                            () =>
                            {
                                // InitialPartComplete is the stage that IsNeeded accepts outside
                                // main mode or outside the tree-tutorial period.
                                XMasTutorialSharedState.FriendsGiftsTutorialStage =
                                    FriendsGiftsTutorialStage.InitialPartComplete;
                            }
                        );
                }
                else
                {
                    AddStep()
                        .DebugName("Final Dummy")
                        .Do(() => { ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveEnabled); });
                }
            }
            else if (christmasTreeView == null || christmasTreeView.iconHolder == null ||
                     christmasTreeView.iconHolder.icon == null)
            {
                AddStep()
                    .DebugName("Dummy emergency part!")
                    .Do
                    (
                        () =>
                        {
                            XMasTutorialSharedState.FriendsGiftsTutorialStage =
                                FriendsGiftsTutorialStage.DemoModePartComplete;
                        }
                    );

                // короче, когда дерева нет, нет смысла проходить обучалку
            }
            else
            {
                // The camera target is raised by 60% of the tree-to-anchor height. For example,
                // with the anchor 10 above the tree, the target is 6 above it. The icon's Button
                // is fetched in this step's Do so the tap step can use it.
                AddStep()
                    .DebugName("Camera Movement")
                    .ShowBlockRect(false)
                    .MoveCamera(() => christmasTreeView.transform.position + new Vector3(0, (christmasTreeView.iconAnchor.position.y - christmasTreeView.transform.position.y) * 0.6f, 0), true, result => cameraMovementComplete.Invoke(), true)
                    .ZoomCamera(() => 0.7f, false)
                    .RotateCamera(() => 0, false)
                    .LockCameraForStep()
                    .Do(() =>
                    {
                        overheadUIButton = christmasTreeView.iconHolder.icon.gameObject.GetComponent<Button>();
                    })
                    .Until(cameraMovementComplete);

                AddStep()
                    .DebugName("Tap on Tree")
                    .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector3(0, -10), new Vector3(0, 0, 180))
                    .ShowRect(() => (RectTransform) overheadUIButton.transform, false)
                    .LockCameraForStep()
                    .Do(() =>
                    {
                        // The icon's event is set aside so a tap only reaches OnClickTreeIcon; the
                        // tree's tap runs from there afterwards.
                        originalOnClick = overheadUIButton.onClick;
                        overheadUIButton.onClick = new Button.ButtonClickedEvent();
                        overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                    })
                    .Until(treeClicked);

                // Locks the camera, waits a delay of 4 through Coroutiner, then unlocks it and
                // fires presentStageFinished. Only after that is the stage marked
                // DemoModePartComplete.
                AddStep()
                    .DebugName("Show present")
                    .ShowBlockRect(false)
                    .Do(
                        () =>
                        {
                            Presenter.LockCamera(true);
                            Coroutiner.DelayedInvoke(() =>
                            {
                                Presenter.LockCamera(false);
                                presentStageFinished.Invoke();
                            }, 4);
                        })
                    .Until(presentStageFinished)
                    .DoAtFinish
                    (
                        () =>
                        {
                            XMasTutorialSharedState.FriendsGiftsTutorialStage =
                                FriendsGiftsTutorialStage.DemoModePartComplete;
                        }
                    );
            }

            base.Start();
        }

        /// <summary>
        /// The player argument is ignored, so any gym switch during the "Go to Lina" step counts as
        /// going to the friend.
        /// </summary>
        private void OnGymSwitch(Player player)
        {
            onGoToFriendClicked.Invoke();
        }

        /// <summary>
        /// Returns the RectTransform of the FriendView with the smallest world x, the leftmost
        /// entry. It returns null when there are none, which keeps the waiting step polling.
        /// </summary>
        private RectTransform GetLinaRect()
        {
            FriendView[] friends = Object.FindObjectsOfType<FriendView>();
            return friends?.OrderBy(view => view.transform.position.x).FirstOrDefault()?.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Raises treeClicked, restores the icon's original click event, clears both fields, and
        /// then schedules TapOnTree with a delay of 0.
        /// </summary>
        private void OnClickTreeIcon()
        {
            treeClicked.Invoke();
            overheadUIButton.onClick.RemoveListener(OnClickTreeIcon);
            overheadUIButton.onClick = originalOnClick;
            originalOnClick = null;
            overheadUIButton = null;
            Coroutiner.DelayedInvoke(() => christmasTreeView.TapOnTree(), 0);
        }
    }
}
