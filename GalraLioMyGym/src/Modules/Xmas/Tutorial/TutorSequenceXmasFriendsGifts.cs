/*
 * Leads the player from a greeting window to the friends HUD button, waits for the friends list to
 * open and fill, then waits for a switch to another gym. The friend highlighted is the leftmost
 * one. When the switch happens, it records FriendsGiftsTutorialStage.InitialPartComplete in the
 * shared state, which is one of the stages TutorSequenceXmasFriendsLinaGifts.IsNeeded checks for.
 * Window open and close events and the gym-switch signal are turned into the UnityEvent fields the
 * steps wait on. Each handler or listener is removed after use.
 */
using System.Linq;
using strange.extensions.context.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows.Friends;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.Events;
using Player = GalraLio.MyGym.Core.Network.Friends.Player;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public class TutorSequenceXmasFriendsGifts : TutorSequenceBase
    {
        [Inject] public XmasTimeline Timeline { get; set; }

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public IRoomManager RoomManager { get; set; }

        [Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

        [Inject] public TreeHandlerProvider TreeHandlerProvider { get; set; }

        [Inject] public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
        [Inject] public SwitchToAnotherGym SwitchToAnotherGym { get; set; }
        
        [Inject] public XmasConfig Config { get; set; }
        [Inject] public WindowWithOptionsRequest WindowRequestSignal { get; set; }
        
        private readonly UnityEvent onGoToFriendClicked = new UnityEvent();
        private readonly UnityEvent openFriendView = new UnityEvent();
        private readonly UnityEvent tutorialClicked = new UnityEvent();

        private TreeView christmasTreeView;

        private WindowManager WindowManager => GUIRoot.instance.windows;

        public override string ID => "TutorSequenceXmasFriendsGifts_2018";

        /// <summary>
        /// Besides the timeline, main mode and level checks, this sequence needs the PlayMaker tree
        /// tutorial to be finished.
        /// </summary>
        public override bool IsNeeded =>
            Timeline.ItsTimeToPresentChristmassTreeTutorial && Game.IsInMainMode &&
            PlayerProfile.level >= Config.MinLevelToParticipate &&
            this.Logic.IsTutorialFinished<PlayMakerTutorial.PlayMakerTutorSequenceXmasTree>();

        public override bool NeedBlockGameSave => true;

        public override bool IsRepeatable => false;

        public override bool NeedBlockHUD => true;
        public override bool TryToSaveAfterCompletion => false;

        public override bool Init()
        {
            if (!base.Init()) return false;
            christmasTreeView = UnityEngine.Object.FindObjectOfType<TreeView>();
            return christmasTreeView != null;
        }

        public override void Start()
        {
            // The window is requested and then the close handler attached; the step ends when a
            // ChristmasTutorial window closes.
            AddStep().DebugName("Greeting 1")
                .LockCameraForStep()
                .Do(() =>
                {
                    WindowRequestSignal.Dispatch(new WindowTypes.ChristmasTutorial(),
                        new ChristmasTutorialWindowOptions
                        {
                            Message = Loc.Get("SantaPopupSendGift1"),
                            ButtonText = Loc.Get("SantaPopup_Response2")
                        });
                    WindowManager.OnWindowCloseEvent += OnCloseTutorialWindow;
                })
                .Until(tutorialClicked);

            // Points at the friends HUD button and ends when a FriendsList window opens. Do
            // registers the open handler, locks the list's scroll and enables the button.
            AddStep().DebugName("Open friends window")
                .ShowTutorialMessage(Loc.Get("SantaPopupSendGift2"), false,
                    XMasTutorialSharedState.SantaTutorialMessagePortrait)
                .ShowOverheadArrowAt(() => Presenter.gui.hud.Get<FriendsHudButton>().transform, new UnityEngine.Vector3(175f, 77, 0),
                    new UnityEngine.Vector3(0, 0, 270))
                .ShowRect(() => (RectTransform)Presenter.gui.hud.Get<FriendsHudButton>().transform, true)
                .LockCameraForStep()
                .Until(openFriendView)
                .Do(() =>
                {
                    WindowManager.OnWindowOpenedEvent += OnWindowOpen;
                    Presenter.gui.hud.Get<FriendsHudButton>().Options =
                        new FriendWindowOptions {LockScroll = true};
                    Presenter.SetFriendsButtonActive(true);
                });

            // Blocks input and waits until GetLinaRect finds a FriendView, because the list may
            // not have created its entries when the window opens.
            AddStep().DebugName("Waiting for Friends Window to load")
                .Do(() => { })
                .ShowBlockRect(true)
                .LockCameraForStep()
                .Until(() => GetLinaRect() != null);

            // The gym-switch listener exists only while this step runs. The first lambda adds it
            // and the second removes it, so OnGymSwitch cannot fire after the step.
            AddStep().DebugName("Go to Lina")
                .ShowRect(() => GetLinaRect(), true)
                .Subscribe(
                    () =>
                    {
                        SwitchToAnotherGym.AddListener(OnGymSwitch);
                    },
                    () =>
                    {
                        SwitchToAnotherGym.RemoveListener(OnGymSwitch);
                    })
                .LockCameraForStep()
                .Until(onGoToFriendClicked)
                .DoAtFinish(() =>
                {
                    // Stores progress for the follow-up sequence, then undoes this sequence's
                    // changes to the friends button: scroll unlocked and button deactivated.
                    XMasTutorialSharedState.FriendsGiftsTutorialStage = FriendsGiftsTutorialStage.InitialPartComplete;
                    Presenter.gui.hud.Get<FriendsHudButton>().Options = new FriendWindowOptions { LockScroll = false };
                    Presenter.SetFriendsButtonActive(false);
                });
            
            base.Start();
        }

        /// <summary>
        /// Any player counts; the switched-to player is not checked.
        /// </summary>
        private void OnGymSwitch(Player player)
        {
            onGoToFriendClicked.Invoke();
        }

        /// <summary>
        /// Picks the FriendView with the smallest world x, the leftmost on screen.
        /// FindObjectsOfType returns an empty array when there are none, so FirstOrDefault gives
        /// null and the waiting step keeps polling.
        /// </summary>
        private RectTransform GetLinaRect()
        {
            var views = UnityEngine.Object.FindObjectsOfType<FriendView>();
            return views?.OrderBy(view => view.transform.position.x).FirstOrDefault()?.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Only a FriendsList window counts. The handler removes itself so reopening the list later
        /// does nothing.
        /// </summary>
        private void OnWindowOpen(WindowType type, UIBaseView wnd)
        {
            if (!(type is WindowTypes.FriendsList)) return;
            WindowManager.OnWindowOpenedEvent -= OnWindowOpen;
            openFriendView?.Invoke();
        }

        /// <summary>
        /// Ignores other windows and unsubscribes on the first ChristmasTutorial close, so
        /// tutorialClicked fires once.
        /// </summary>
        private void OnCloseTutorialWindow(WindowType type)
        {
            if (!(type is WindowTypes.ChristmasTutorial)) return;
            WindowManager.OnWindowCloseEvent -= OnCloseTutorialWindow;
            tutorialClicked?.Invoke();
        }
    }
}
