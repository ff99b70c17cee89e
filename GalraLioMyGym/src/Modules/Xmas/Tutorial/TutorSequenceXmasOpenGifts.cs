/*
 * Runs the gift-opening tutorial once gifts can be unpacked: the camera moves to the Christmas
 * tree, a message is shown, and the player is led to tap the tree's overhead icon. IsNeeded
 * requires both PlayMaker Christmas tutorials to be finished and at least one gift available and
 * waiting to be unpacked. The greeting step stores the icon's Button. The tap step swaps that
 * Button's click event so OnClickTreeIcon can signal the step, put the event back and tap the
 * tree.
 */
using strange.extensions.context.api;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine.Events;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public class TutorSequenceXmasOpenGifts : TutorSequenceBase
    {
        [Inject] public XmasTimeline Timeline { get; set; }

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

        [Inject] public TreeHandlerProvider TreeHandlerProvider { get; set; }

        [Inject] public XmasConfig Config { get; set; }

        [Inject] public IXmasLogic XmasLogic { get; set; }

        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent presentStageFinished = new UnityEvent();
        private readonly UnityEvent onGoToFriendClicked = new UnityEvent();
        private readonly UnityEvent treeClicked = new UnityEvent();

        private TreeView christmasTreeView;
        private UnityEngine.UI.Button overheadUIButton;
        private UnityEngine.UI.Button.ButtonClickedEvent originalOnClick;

        public override string ID => "TutorSequenceXmasOpenGifts_2018";

        /// <summary>
        /// The &amp;&amp; chain stops at the first false term, so XmasLogic is queried only after
        /// both tutorial checks pass, and PlayerHasSomeGiftsToUnpack only when GetAvailableGifts
        /// has entries.
        /// </summary>
        public override bool IsNeeded =>
            Timeline.ItsTimeToUnpackGifts && 
            this.Logic.IsTutorialFinished<PlayMakerTutorial.PlayMakerTutorSequenceXmasTree>() &&
            this.Logic.IsTutorialFinished<PlayMakerTutorial.PlayMakerTutorSequenceXmasFriendsGifts>() &&
            XmasLogic.GetAvailableGifts().Count > 0 &&
            XmasLogic.PlayerHasSomeGiftsToUnpack;

        public override bool NeedBlockGameSave => true;

        public override bool IsRepeatable => false;

        public override bool NeedBlockHUD => true;

        public override bool TryToSaveAfterCompletion => true;

        public override bool Init()
        {
            if (!base.Init()) return false;
            christmasTreeView = UnityEngine.Object.FindObjectOfType<TreeView>();
            return christmasTreeView != null;
        }

        public override void Start()
        {
            // The animation callback fires cameraMovementComplete, which ends the step.
            AddStep().DebugName("Camera Movement").ShowBlockRect(false)
                .AnimateCamera(christmasTreeView.transform.position, 90f, 0.7f, false,
                    result => cameraMovementComplete.Invoke())
                .Until(cameraMovementComplete).LockCameraForStep();
            // The icon's Button is read from iconHolder.icon when this step finishes, and the next
            // step's Do needs it. The step also carries Wait(5), passed as given.
            AddStep().DebugName("Greeting 1")
                .ShowTutorialMessage(Loc.Get("SantaPopupOpenGift"), true,
                    XMasTutorialSharedState.SantaTutorialMessagePortrait)
                .DoAtFinish(() =>
                {
                    overheadUIButton =
                        christmasTreeView.iconHolder.icon.gameObject.GetComponent<UnityEngine.UI.Button>();
                })
                .Wait(5)
                .LockCameraForStep()
                .ShowBlockRect(false);

            // Arrow and highlight track the icon's world position; the click rewiring below keeps
            // the original event for OnClickTreeIcon to restore.
            AddStep().DebugName("Tap on Tree")
                .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new UnityEngine.Vector3(0, -10),
                    new UnityEngine.Vector3(0, 0, 180))
                .ShowRect(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new UnityEngine.Vector2(200, 75),
                    new UnityEngine.Vector2(0, 100))
                .Do(() =>
                {
                    originalOnClick = overheadUIButton.onClick;
                    overheadUIButton.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
                    overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                })
                .LockCameraForStep()
                .Until(treeClicked);

            base.Start();
        }


        /// <summary>
        /// Unlike the other tree sequences, TapOnTree is called straight away, after the button's
        /// own event is restored and the references are cleared.
        /// </summary>
        private void OnClickTreeIcon()
        {
            treeClicked.Invoke();
            overheadUIButton.onClick.RemoveListener(OnClickTreeIcon);
            overheadUIButton.onClick = originalOnClick;
            originalOnClick = null;
            overheadUIButton = null;
            christmasTreeView.TapOnTree();
        }
    }
}
