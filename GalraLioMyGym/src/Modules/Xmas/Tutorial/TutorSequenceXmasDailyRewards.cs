/*
 * Builds a three-step tutorial that moves the camera over the Christmas tree, shows a gift
 * message, then waits for the player to tap the tree's overhead icon. The camera target is
 * computed once in Start by projecting from the tree onto the floor along the camera's view. When
 * the greeting step finishes, its handler takes the icon's Button. The tap step then replaces that
 * Button's click event, so OnClickTreeIcon fires treeClicked, restores the original event and taps
 * the tree. IsNeeded is fixed at false.
 */
using strange.extensions.context.api;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public class TutorSequenceXmasDailyRewards : TutorSequenceBase
    {
        [Inject] public XmasTimeline Timeline { get; set; }

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

        [Inject] public TreeHandlerProvider TreeHandlerProvider { get; set; }

        [Inject] public IXmasLogic XmasLogic { get; set; }

        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent presentStageFinished = new UnityEvent();
        private readonly UnityEvent treeClicked = new UnityEvent();

        private TreeView christmasTreeView;
        private UnityEngine.UI.Button overheadUIButton;
        private UnityEngine.UI.Button.ButtonClickedEvent originalOnClick;

        public override string ID => "TutorSequenceXmasDailyRewards_2018";

        public override bool IsNeeded => false;

        public override bool NeedBlockGameSave => true;

        public override bool IsRepeatable => false;

        public override bool NeedBlockHUD => true;

        public override bool TryToSaveAfterCompletion => true;

        /// <summary>
        /// Returns false when no TreeView is in the scene, so Start can rely on christmasTreeView
        /// being set.
        /// </summary>
        public override bool Init()
        {
            if (!base.Init()) return false;
            christmasTreeView = UnityEngine.Object.FindObjectOfType<TreeView>();
            return christmasTreeView != null;
        }

        public override void Start()
        {
            // A plane through the origin with an upward normal is the y = 0 floor.
            var floorPlane = new UnityEngine.Plane(Vector3.up, Vector3.zero);
            // MoveCamera takes its target when the step is built, so the anchor is computed here.
            // A ray is cast from 0.2 above the tree along the camera's view direction to find the
            // floor point the camera should centre on. If the ray misses the floor, for example
            // when the camera looks up or runs parallel to it, the icon anchor position is used
            // instead.
            var ray = new Ray(christmasTreeView.transform.position + new Vector3(0, 0.2f, 0), Camera.main.transform.forward);
            // Example: tree at (4, 0, 6), so the ray starts at (4, 0.2, 6); with forward (0, -0.6,
            // 0.8) the hit distance is 0.2 / 0.6 = 1/3, giving the anchor (4, 0, 6.27).
            var projectedAnchorPos = floorPlane.Raycast(ray, out var raycastDist)
                ? ray.GetPoint(raycastDist)
                : christmasTreeView.iconAnchor.position;
            
            // MoveCamera's callback fires cameraMovementComplete, the event this step waits on.
            AddStep().DebugName("Camera Movement").ShowBlockRect(false)
                .Do(() =>
                {
                    Debug.Log($"@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ {projectedAnchorPos}");
                })
                .MoveCamera(projectedAnchorPos, true, result => cameraMovementComplete.Invoke(), false)
                .Until(cameraMovementComplete);
            // Shows the message with no portrait. When the step finishes, the icon's Button is
            // stored for the tap step; that step's highlight rect and click rewiring both need it
            // set.
            AddStep().DebugName("Greeting 1")
                .ShowTutorialMessage(Loc.Get("LinaPopupGift"), true, null)
                .DoAtFinish(() =>
                {
                    overheadUIButton =
                        christmasTreeView.iconHolder.icon.gameObject.GetComponent<UnityEngine.UI.Button>();
                });
            // The highlight casts the button's transform to RectTransform, which throws an
            // InvalidCastException if it is a plain Transform.
            AddStep().DebugName("Tap on Tree")
                .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new UnityEngine.Vector3(0, -10),
                    new UnityEngine.Vector3(0, 0, 180))
                 .ShowRect(() => (RectTransform)overheadUIButton.transform, false)
                .Do(() =>
                {
                    // The original click event is kept so OnClickTreeIcon can put it back; the
                    // fresh event holds only OnClickTreeIcon while the step runs.
                    originalOnClick = overheadUIButton.onClick;
                    overheadUIButton.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
                    overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                })
                .Until(treeClicked);

            base.Start();
        }

        /// <summary>
        /// Fires treeClicked first, then puts the button's own event back and clears both
        /// references. TapOnTree is queued with a 0 delay rather than called directly.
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
