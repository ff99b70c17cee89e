/*
 * A one-time tutorial for the gift-receiving period. It flies the camera to the Christmas tree,
 * shows a greeting, then points at the tree's overhead icon and waits for the player to tap it.
 * The greeting step stores the icon's Button in a field that the tap step reads. While the tap
 * step runs, the button's click event is swapped for one that reports to the tutorial.
 * OnClickTreeIcon puts the original event back before running the tree's own tap.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Tutorial;
using UnityEngine.UI;
using GalraLio.MyGym.Addons.Xmas.Logic;
using GalraLio.MyGym.Addons.Xmas.Tree;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Logger;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Friends;

namespace GalraLio.MyGym.Addons.Xmas.Tutorial
{
    public class TutorSequenceXmasDailyRewards : TutorSequenceBase
    {
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }
        [Inject] public TreeHandlerProvider TreeHandlerProvider { get; set; }
        [Inject] public IXmasLogic XmasLogic { get; set; }

        private TreeView christmasTreeView;
        private Button overheadUIButton;
        /// <summary>
        /// Holds the icon's own click event while the tutorial's replacement is installed;
        /// OnClickTreeIcon puts it back and clears this field.
        /// </summary>
        private Button.ButtonClickedEvent originalOnClick;

        /// <summary>
        /// Fired by the MoveCamera callback; it ends the camera step.
        /// </summary>
        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent treeClicked = new UnityEvent();


        public override string ID
        {
            get { return "TutorSequenceXmasDailyRewards_2017"; }
        }

        public override bool IsNeeded
        {
            get
            {
                // All four checks must pass, so with zero available gifts the sequence is not
                // needed.
                return
                    Timeline.ItsTimeToReceiveGifts &&
                    Logic.IsTutorialFinished<TutorSequenceXmasTree>() &&
                    Logic.IsTutorialFinished<TutorSequenceXmasFriendsGifts>() &&
                    XmasLogic.GetAvailableGifts().Count > 0;
            }
        }

        public override bool NeedBlockGameSave { get { return true; } }

        public override bool IsRepeatable { get { return false; } }

        public override bool NeedBlockHUD { get { return true; } }

        public override bool TryToSaveAfterCompletion { get { return true; } }

        /// <summary>
        /// Returns false when the scene has no TreeView, because every step reads
        /// christmasTreeView.
        /// </summary>
        public override bool Init()
        {
            if (!base.Init())
                return false;

            christmasTreeView = Object.FindObjectOfType<TreeView>();
            return christmasTreeView != null;
        }

        public override void Start()
        {
            // The camera target is the tree position raised by 40% of the height from the tree to
            // its icon anchor. For example, with the tree at y=0 and the anchor at y=10, the
            // target is y=4.
            AddStep()
                    .DebugName("Camera Movement")
                    .ShowBlockRect(false)
                    .LockCameraForStep()
                    .MoveCamera(() => christmasTreeView.transform.position + new Vector3(0, (christmasTreeView.iconAnchor.position.y - christmasTreeView.transform.position.y) * 0.4f, 0), true, result => cameraMovementComplete.Invoke(), true)
                    .ZoomCamera(() => 0.7f, false)
                    .RotateCamera(() => 0, false)
                    .Until(cameraMovementComplete);

            AddStep()
                .DebugName("Greeting 1")
                .ShowTutorialMessage(string.Empty, Loc.Get("LinaPopupGift"))
                .DoAtFinish(() =>
                {
                    // The button is fetched when the greeting ends, so the ShowRect and Do of the
                    // next step can dereference it.
                    overheadUIButton = christmasTreeView.iconHolder.icon.gameObject.GetComponent<Button>();
                });

            AddStep()
                .DebugName("Tap on Tree")
                .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector3(0, -10), new Vector3(0, 0, 180))
                .ShowRect(() => (RectTransform) overheadUIButton.transform, false)
                .LockCameraForStep()
                .Do(() =>
                {
                    // Setting the icon's own click event aside until the tap means a tutorial tap
                    // only fires treeClicked; the tree's normal action is replayed later in
                    // OnClickTreeIcon, which then gives the icon its own event back.
                    originalOnClick = overheadUIButton.onClick;
                    overheadUIButton.onClick = new Button.ButtonClickedEvent();
                    overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                })
                .Until(treeClicked);

            base.Start();
        }

        /// <summary>
        /// Raises treeClicked first so the tap step can finish. It then gives the button its
        /// original event back, so later taps reach the tree's normal handlers. TapOnTree is
        /// scheduled with DelayedInvoke and a delay of 0 instead of being called directly inside
        /// this click handler.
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
