/*
 * Runs the first Christmas tree tutorial: the camera flies to the tree, a tutorial window greets
 * the player, the player is led to tap the tree's overhead icon, and a short pause shows the
 * present. Start queues four steps and base.Start runs them in order. Each step waits on one of
 * the UnityEvent fields, which a callback invokes: the camera animation, the close of the tutorial
 * window, the icon click, or a delayed call. Init must succeed before Start, because building the
 * first step reads christmasTreeView.
 */
using System;
using strange.extensions.context.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine.Events;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public class TutorSequenceXmasTree : TutorSequenceBase
    {
        [Inject] public XmasTimeline Timeline { get; set; }

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

        [Inject] public TreeHandlerProvider TreeHandlerProvider { get; set; }
        [Inject] public Santa.SantaAppearanceCondition SantaAppearanceCondition { get; set; }

        [Inject] public XmasConfig Config { get; set; }

        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent presentStageFinished = new UnityEvent();
        private readonly UnityEvent treeClicked = new UnityEvent();
        private readonly UnityEvent tutorialClicked = new UnityEvent();

        [Inject] public WindowWithOptionsRequest WindowRequestSignal { get; set; }
        private TreeView christmasTreeView;
        private UnityEngine.UI.Button overheadUIButton;
        private UnityEngine.UI.Button.ButtonClickedEvent originalOnClick;

        public override string ID => "TutorSequenceXmasTree_2018";

        private WindowManager WindowManager => GUIRoot.instance.windows;

        /// <summary>
        /// Qualifies only when the player's level is at least Config.MinLevelToParticipate, the
        /// timeline says the tree tutorial is due, and a TreeView exists in the scene; Init repeats
        /// the scene search to keep the reference.
        /// </summary>
        public override bool IsNeeded =>
            PlayerProfile.level >= Config.MinLevelToParticipate &&
            Timeline.ItsTimeToPresentChristmassTreeTutorial &&
            UnityEngine.Object.FindObjectOfType<TreeView>() != null;

        public override bool NeedBlockGameSave => true;
        public override bool NeedBlockHUD => true;

        /// <summary>
        /// Fails when the base init fails or the scene has no TreeView, so Start is never reached
        /// without a tree to point at.
        /// </summary>
        public override bool Init()
        {
            if (!base.Init()) return false;
            christmasTreeView = UnityEngine.Object.FindObjectOfType<TreeView>();
            return christmasTreeView != null;
        }

        public override void Start()
        {
            // The tree's position is read when the step is built; the animation callback fires
            // cameraMovementComplete, which is what ends this step.
            AddStep().DebugName("Camera Movement").ShowBlockRect(false)
                .AnimateCamera(christmasTreeView.transform.position, 90f, 0.7f, false,
                    result => cameraMovementComplete.Invoke())
                .Until(cameraMovementComplete).LockCameraForStep();
            AddStep().DebugName("Greeting 2")
                .Do(() =>
                {
                    // The close handler is attached before the window is requested, and it removes
                    // itself on the first close of a ChristmasTutorial window.
                    WindowManager.OnWindowCloseEvent += OnCloseTutorialWindow;

                    WindowRequestSignal.Dispatch(new WindowTypes.ChristmasTutorial(),
                        new ChristmasTutorialWindowOptions
                        {
                            Message = Loc.Get("SantaPopupGreetings2"),
                            ButtonText = Loc.Get("SantaPopup_Response1")
                        });
                })
                .DoAtFinish(() =>
                {
                    // The Button is taken from iconHolder.instance when the greeting ends, so the
                    // next step's Do can swap out its click event.
                    overheadUIButton =
                        christmasTreeView.iconHolder.instance.gameObject.GetComponent<UnityEngine.UI.Button>();
                })
                .LockCameraForStep().Until(tutorialClicked);

            AddStep().DebugName("Tap on Tree")
                .ShowTutorialMessage(Loc.Get("SantaPopupGreetings3"), false,
                    XMasTutorialSharedState.SantaTutorialMessagePortrait)
                .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new UnityEngine.Vector3(0, -10),
                    new UnityEngine.Vector3(0, 0, 180))
                .ShowRect(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new UnityEngine.Vector2(200, 75),
                    new UnityEngine.Vector2(0, 100))
                .Do(() =>
                {
                    // The tree's own click event is set aside until the tap, so during the
                    // tutorial only OnClickTreeIcon runs.
                    originalOnClick = overheadUIButton.onClick;
                    overheadUIButton.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
                    overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                })
                .Until(treeClicked)
                .LockCameraForStep();

            // Locks the camera, then after 1 second unlocks it and fires presentStageFinished, so
            // this step lasts about one second.
            AddStep().DebugName("Show present")
                .ShowBlockRect(false)
                .Do(() =>
                {
                    Presenter.LockCamera(true);
                    Coroutiner.DelayedInvoke(() =>
                    {
                        Presenter.LockCamera(false);
                        presentStageFinished.Invoke();
                    }, 1f);
                }).Until(presentStageFinished);

            // Runs the queued steps; all AddStep calls above must come first.
            base.Start();
        }

        /// <summary>
        /// Closes of other window types are ignored. Because the handler unsubscribes itself, a
        /// later ChristmasTutorial window cannot fire tutorialClicked again.
        /// </summary>
        private void OnCloseTutorialWindow(WindowType type)
        {
            if (!(type is WindowTypes.ChristmasTutorial)) return;
            WindowManager.OnWindowCloseEvent -= OnCloseTutorialWindow;
            tutorialClicked?.Invoke();
        }

        /// <summary>
        /// Signal the step first, then drop the handler, give the icon back its own click event and
        /// drop the reference so a second click cannot fire it again.
        /// </summary>
        private void OnClickTreeIcon()
        {
            treeClicked.Invoke();
            overheadUIButton.onClick.RemoveListener(OnClickTreeIcon);
            overheadUIButton.onClick = originalOnClick;
            originalOnClick = null;
            overheadUIButton = null;
            // TapOnTree goes through Coroutiner.DelayedInvoke with a 0 delay instead of being
            // called inside the click handler, after the button's own event is back in place.
            Coroutiner.DelayedInvoke(() => { christmasTreeView.TapOnTree(); }, 0f);
        }
    }
}
