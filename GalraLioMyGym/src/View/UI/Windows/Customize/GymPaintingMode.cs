/*
 * Shared base for painting modes that handles the purchase flow, drag feedback and the initial
 * camera framing. CompletePaintingPart commits an owned item at once. Otherwise it hides the
 * panels, offers the item in a dialog, tries to buy it, and commits or reverts depending on the
 * answers. Subclasses supply commit, revert, camera focus and per-frame drag handling.
 */
using System.Threading.Tasks;
using HedgehogTeam.EasyTouch;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.Shared.Views.UI;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Customize {
    public abstract class GymPaintingMode : GymCustomizationMode {
        [Inject]
        public Dialogs.IModalDialog ModalDialog { get; set; }

        [Inject]
        public ICashier Cashier { get; set; }

        /// <summary>
        /// The floor is the horizontal plane through the origin, at y = 0.
        /// </summary>
        private Plane plane = new Plane(Vector3.up, Vector3.zero);

        protected GymPaintingMode(GymCustomizeViewModel viewModel) : base(viewModel) { }

        protected async Task CompletePaintingPart(InteriorShopItem item) {
            if (item.AlreadyBought) {
                CommitAndSave();
            } else {
                ViewModel.HideAll();
                // A declined offer and a failed purchase both end in RevertChanges.
                if (await ModalDialog.ProposeToBuyItem(item))
                    if (await Cashier.TryToBuy(item, true))
                        CommitAndSave();
                    else
                        RevertChanges();
                else
                    RevertChanges();
            }
        }

        /// <summary>
        /// Passed with 1f to LimitCameraZoom when painting starts; CleanUp resets the limits.
        /// </summary>
        private float zoomLimit => 0.55f;

        protected async void OnItemDragStarted(InteriorShopItem item) {
            ViewModel.SwitchToPaintMode();
            // The sprite loads asynchronously; as an async void handler, the drag does not wait
            // for it.
            ViewModel.ActiveSprite = await item.GetSprite();
        }

        protected void OnItemDragging(IUiDragGoal uiDragGoal, InteriorShopItem interiorShopItem, Vector3 point) {
            // Drag handling uses the point converted through the UI camera, while the hint keeps
            // the original point.
            ProcessItemDrag(uiDragGoal, interiorShopItem, WorldToScreenPoint(point));
            ViewModel.HintPosition = point;
        }

        protected Vector3 WorldToScreenPoint(Vector3 point) {
            return CameraController.instance.UiCamera.WorldToScreenPoint(point);
        }

        protected void CenterCameraIfNeeded() {
            var cameraController = CameraController.instance;
            // This is the screen centre; for example, 1920×1080 gives (960, 540).
            var screenPoint = new Vector2(Screen.width, Screen.height) / 2f;
            var pointOnFloor = GetWorldPointOnFloorUnder(screenPoint);
            cameraController.Animate(PrepareInitialCameraFocus(pointOnFloor), false);
            cameraController.LimitCameraZoom(zoomLimit, 1f);
        }

        protected Vector3 GetWorldPointOnFloorUnder(Vector2 screenPoint) {
            var ray = Camera.main.ScreenPointToRay(screenPoint);
            float distance;
            if (plane.Raycast(ray, out distance)) {
                return ray.GetPoint(distance);
            }

            // If the ray misses the plane, the result is negative infinity, and it is returned to
            // the caller unchanged.
            return Vector3.negativeInfinity;
        }

        protected abstract void RevertChanges();

        protected abstract void CommitAndSave();

        protected abstract CameraMovement PrepareInitialCameraFocus(Vector3 centerPointOnFloor);

        protected abstract void ProcessItemDrag(IUiDragGoal uiDragGoal, InteriorShopItem interiorShopItem,
            Vector3 screenPoint);

        /// <summary>
        /// Subclasses set this flag during a drag; WallPaintingMode reads and clears it on
        /// touch-up.
        /// </summary>
        protected bool ItemHitSelectedTile;

        /// <summary>
        /// Undoes the zoom limit applied in CenterCameraIfNeeded.
        /// </summary>
        public override void CleanUp() {
            CameraController.instance.ResetZoomLimits();
        }
    }
}
