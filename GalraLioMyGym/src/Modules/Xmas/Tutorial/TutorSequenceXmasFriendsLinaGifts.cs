/*
 * Continues the friends-gifts flow by tapping the Christmas tree in the gym the player switched
 * to. Progress is read from and written to the static stage in XMasTutorialSharedState. In demo
 * mode after the initial part, the steps find the tree, animate the camera, guide a tap on the
 * icon, then record DemoModePartComplete and hold the camera for a second. Once that stage is
 * recorded, Start queues a single empty step instead.
 */
using strange.extensions.context.api;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows.Friends;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine.Events;
using Player = GalraLio.MyGym.Core.Network.Friends.Player;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public sealed class TutorSequenceXmasFriendsLinaGifts : TutorSequenceBase
    {
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public XmasConfig Config { get; set; }
        [Inject] public GymOwner GymOwner { get; set; }
        [Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }
        
        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent presentStageFinished = new UnityEvent();
        private readonly UnityEvent treeClicked = new UnityEvent();
        
        private TreeView christmasTreeView;
        private UnityEngine.UI.Button overheadUIButton;
        private UnityEngine.UI.Button.ButtonClickedEvent originalOnClick;

        public override string ID => "TutorSequenceXmasFriendsLinaGifts_2018";

        /// <summary>
        /// Examples: demo mode with InitialPartComplete gives true; DemoModePartComplete gives true
        /// in any mode; Initial gives false.
        /// </summary>
        public override bool IsNeeded =>
            (Game.IsInDemoMode && XMasTutorialSharedState.FriendsGiftsTutorialStage == FriendsGiftsTutorialStage.InitialPartComplete) ||
            XMasTutorialSharedState.FriendsGiftsTutorialStage == FriendsGiftsTutorialStage.DemoModePartComplete;

        public override bool Init()
        {
            if (!base.Init()) return false;
            christmasTreeView = UnityEngine.Object.FindObjectOfType<TreeView>();
            return christmasTreeView != null;
        }

        public override void Start()
        {
            // With the demo part already recorded, one bare step is queued and run, and no tree
            // lookup or camera work happens.
            if(XMasTutorialSharedState.FriendsGiftsTutorialStage == FriendsGiftsTutorialStage.DemoModePartComplete)
            {
                AddStep();
                base.Start();
                return;
            }
            
            // Searches for the tree again when the step runs and takes the Button from
            // iconHolder.instance; the tap step's Do reads overheadUIButton.
            AddStep()
                .DebugName("Find xmas tree")
                .Do(() =>
                {
                    christmasTreeView = UnityEngine.Object.FindObjectOfType<TreeView>();
                    overheadUIButton =
                        christmasTreeView.iconHolder.instance.gameObject.GetComponent<UnityEngine.UI.Button>();
                })
                .LockCameraForStep()
                .ShowBlockRect(false);
            // The target uses the TreeView found in Init when this step is built, not the one
            // looked up at run time.
            AddStep().DebugName("Camera Movement").ShowBlockRect(false)
                .AnimateCamera(christmasTreeView.transform.position, 90f, 0.35f, false,
                    result => cameraMovementComplete.Invoke())
                .LockCameraForStep();

            AddStep().DebugName("Tap on Tree")
                .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new UnityEngine.Vector3(0, -10),
                    new UnityEngine.Vector3(0, 0, 180))
                .ShowRect(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new UnityEngine.Vector2(200, 75),
                    new UnityEngine.Vector2(0, 100))
                .Do(() =>
                {
                    // Keeps the original event so OnClickTreeIcon can restore it; while the step
                    // runs, only OnClickTreeIcon is on the button.
                    originalOnClick = overheadUIButton.onClick;
                    overheadUIButton.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
                    overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                })
                .Until(treeClicked)
                .LockCameraForStep();


            AddStep().DebugName("Show present")
                .ShowBlockRect(false)
                .Do(() =>
                {
                    // The stage is set before the one-second hold, so any later IsNeeded check is
                    // true and Start takes the single-step path.
                    XMasTutorialSharedState.FriendsGiftsTutorialStage = FriendsGiftsTutorialStage.DemoModePartComplete;
                    Presenter.LockCamera(true);
                    Coroutiner.DelayedInvoke(() =>
                    {
                        Presenter.LockCamera(false);
                        presentStageFinished.Invoke();
                    }, 1f);
                }).Until(presentStageFinished)
                .LockCameraForStep();
            
            base.Start();
        }
        
        /// <summary>
        /// Signals the step, restores the original click event and clears the references. The tree
        /// tap is queued with a 0 delay.
        /// </summary>
        private void OnClickTreeIcon()
        {
            treeClicked.Invoke();
            overheadUIButton.onClick.RemoveListener(OnClickTreeIcon);
            overheadUIButton.onClick = originalOnClick;
            originalOnClick = null;
            overheadUIButton = null;
            Coroutiner.DelayedInvoke(() => { christmasTreeView.TapOnTree(); }, 0f);
        }
    }
}
