/*
 * A one-time Santa tutorial for the gift-unpacking period. It runs after the tree and
 * friends-gifts tutorials have finished, while at least one gift is available. It flies the camera
 * to the tree, shows a Santa greeting, and then points at the tree icon until it is tapped. The
 * greeting step stores the icon's Button for the tap step. During the tap step, clicks go only to
 * OnClickTreeIcon, which restores the icon's own event and taps the tree.
 */
using GalraLio.MyGym.Core.Strange;
using UnityEngine;
using UnityEngine.Events;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Tutorial;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Addons.Xmas.Logic;
using GalraLio.MyGym.Addons.Xmas.Tree;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social.Core;
using GalraLio.MyGym.Logic.Instances;
using GalraLio.MyGym.Logic.Logger;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Timing;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.ChristmasGiftsPack;
using GalraLio.MyGym.View.UI.Windows.ChristmasGiftsViewer;
using GalraLio.MyGym.View.UI.Windows.Friends;
using GalraLio.Utils.Extensions;
using UnityEngine.UI;

namespace GalraLio.MyGym.Addons.Xmas.Tutorial
{
    public class TutorSequenceXmasOpenGifts : TutorSequenceBase
    {
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }
        [Inject] public TreeHandlerProvider TreeHandlerProvider { get; set; }
        [Inject] public XmasConfig Config { get; set; }
        [Inject] public IXmasLogic XmasLogic { get; set; }

        private TreeView christmasTreeView;
        private Button overheadUIButton;
        /// <summary>
        /// Holds the icon's click event while the tutorial's replacement is active; it is cleared
        /// once restored.
        /// </summary>
        private Button.ButtonClickedEvent originalOnClick;

        /// <summary>
        /// Invoked by the MoveCamera callback; the camera step waits on it.
        /// </summary>
        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent treeClicked = new UnityEvent();


        public override string ID
        {
            get { return "TutorSequenceXmasOpenGifts_2017"; }
        }

        public override bool IsNeeded
        {
            get
            {
                // With no available gifts the count check fails, and the tutorial is skipped even
                // during the unpacking period.
                return
                    Timeline.ItsTimeToUnpackGifts &&
                    Logic.IsTutorialFinished<TutorSequenceXmasTree>() &&
                    Logic.IsTutorialFinished<TutorSequenceXmasFriendsGifts>() &&
                    XmasLogic.GetAvailableGifts().Count > 0;
            }
        }

        public override bool NeedBlockGameSave { get { return true; } }

        public override bool IsRepeatable { get { return false; } }

        public override bool NeedBlockHUD { get { return true; } }

        public override bool TryToSaveAfterCompletion { get { return true; } }

        public override bool Init()
        {
            if (!base.Init())
                return false;

            // Init fails without a TreeView, since every step dereferences christmasTreeView.
            christmasTreeView = Object.FindObjectOfType<TreeView>();
            return christmasTreeView != null;
        }

        public override void Start()
        {
            // The camera target sits 40% of the way from the tree up to its icon anchor. For
            // example, with the tree at y=2 and the anchor at y=12, the target is y=6.
            AddStep()
                .DebugName("Camera Movement")
                .ShowBlockRect(false)
                .MoveCamera(() => christmasTreeView.transform.position + new Vector3(0, (christmasTreeView.iconAnchor.position.y - christmasTreeView.transform.position.y) * 0.4f, 0), true, result => cameraMovementComplete.Invoke(), true)
                .ZoomCamera(() => 0.7f, false)
                .RotateCamera(() => 0, false)
                .Until(cameraMovementComplete);

            AddStep()
                .DebugName("Greeting 1")
                .ShowTutorialMessage(string.Empty, Loc.Get("SantaPopupOpenGift"), XMasTutorialSharedState.SantaTutorialMessagePortrait)
                .DoAtFinish(() =>
                {
                    // Fetched when the greeting closes, so it is set before the tap step's
                    // ShowRect and Do read it.
                    overheadUIButton = christmasTreeView.iconHolder.icon.gameObject.GetComponent<Button>();
                });

            AddStep()
                .DebugName("Tap on Tree")
                .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector3(0, -10), new Vector3(0, 0, 180))
                .LockCameraForStep()
                .ShowRect(() => (RectTransform) overheadUIButton.transform, false)
                .Do(() =>
                {
                    // Sets the icon's own click event aside until the tap, so that a tap reports
                    // only to the tutorial; the tree tap happens in OnClickTreeIcon.
                    originalOnClick = overheadUIButton.onClick;
                    overheadUIButton.onClick = new Button.ButtonClickedEvent();
                    overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                })
                .Until(treeClicked);

            base.Start();
        }

        /// <summary>
        /// Raises treeClicked to end the tap step. It restores the original click event so later
        /// taps reach the tree's own handlers, then clears both fields. TapOnTree is called
        /// directly inside this click handler, after the event has been restored.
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
