/*
 * Wall painting mode. On Start it takes the club room and its walls builder, frames the camera on
 * the nearest visible wall sector and selects it. It then fills the view model's pool with one
 * draggable option per wall shop item. During a drag, once the selected sector is hit, every wall
 * the ray reaches is painted and the selection moves along. On release, or when an owned item is
 * tapped, the shared purchase flow commits or reverts. lastSelectedSector keeps the sector from
 * the last commit, tap or framing, so a revert can reselect it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HedgehogTeam.EasyTouch;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;
using GalraLio.Shared.Utils;
using GalraLio.Shared.Views.UI;
using UnityEngine;

#pragma warning disable 168

namespace GalraLio.MyGym.View.UI.Windows.Customize {
    public class WallPaintingMode : GymPaintingMode {
        public WallPaintingMode(GymCustomizeViewModel viewModel) : base(viewModel) { }

        public override GymCustomizationType Type => GymCustomizationType.WallPainting;

        public override bool IsCustomizingWalls => true;

        private IOuterWallsBuilder builder;

        private WallSector lastSelectedSector;
        
        public override void Start() {
            base.Start();
            Room = RoomManager.Get<ClubRoom>();
            RoomView = RoomManager.GetView(RoomType.Club);
            builder = RoomView.WallsBuilder;

            CenterCameraIfNeeded();

            // Locked items appear disabled; each lambda captures its own shopItem, because a
            // foreach variable is fresh per iteration.
            var shopItems = ShoppingProvider.DefaultShop.GetItems<WallShopItem>();
            var options = new List<TypedDraggableOptions>();
            foreach (var shopItem in shopItems) {
                var draggableOptions = new TypedDraggableOptions<InteriorShopItem> {
                    Thing = shopItem,
                    Sprite = () => shopItem.GetSprite(),
                    Enabled = !shopItem.GetLock().IsLocked,
                    IsNew = shopItem.IsNew,
                    OnItemSeen = () => ShoppingProvider.MarkNewItemsAsSeen(shopItem.Type, shopItem.Id),
                };
                draggableOptions.Dragging += OnItemDragging;
                draggableOptions.DragStarted += OnItemDragStarted;
                draggableOptions.TouchUp += OnTouchUp;
                draggableOptions.Tapped += OnItemTapped;
                options.Add(draggableOptions);
            }

            ViewModel.UpdatePool(options);
        }

        private async void OnItemTapped(InteriorShopItem item) {
            // Only owned items react to taps, and they paint the selected sector with their
            // freshly loaded sprite.
            if (!item.AlreadyBought) return;
            builder.Paint(builder.SelectedSector, new Identifiable<Sprite>(item.Id, await item.GetSprite()));
            await CompletePaintingPart(item);
            ViewModel.SwitchToShopMode();
        }

        protected override void RevertChanges() {
            // The remembered sector is selected before Revert runs.
            builder.Select(lastSelectedSector);
            builder.Revert();
        }

        protected override void CommitAndSave() {
            // The selection is stored before Commit so that a later revert returns to it.
            lastSelectedSector = builder.SelectedSector;
            Room.CommitWallChanges(builder.Commit());
        }

        protected override CameraMovement PrepareInitialCameraFocus(Vector3 centerPointOnFloor) {
            CameraMovement focus = new CameraMovement {
                Zoom = 0.8f
            };
            // Only currently visible sectors are candidates, and First throws if none are visible.
            var obscuringSectors = builder.Sectors.Where(sector => sector.IsCurrentlyVisible).ToList();
            var closestSector = obscuringSectors
                .OrderBy(sector => (sector.transform.position - centerPointOnFloor).sqrMagnitude).First();
            focus.Position = closestSector.transform.position;
            builder.Select(closestSector);
            lastSelectedSector = closestSector;
            return focus;
        }

        private async void OnTouchUp(InteriorShopItem item) {
            // The purchase flow runs only if the drag reached the selected tile. The flag is
            // cleared in every case, so the next drag starts fresh.
            if (ItemHitSelectedTile)
                await CompletePaintingPart(item);
            ItemHitSelectedTile = false;
            ViewModel.SwitchToShopMode();
        }

        protected override void ProcessItemDrag(IUiDragGoal uiDragGoal, InteriorShopItem item, Vector3 screenPoint) {
            var walls = GetWallsUnderScreenPoint(screenPoint);
            // A frame over no wall leaves both the flag and the paint untouched.
            if (!walls.Any()) return;

            foreach (var sector in walls) {
                // For example, with hits [A, S, B] where S is selected, A is skipped and S and B
                // are painted, leaving B selected. The flag also persists across later frames.
                if (sector == builder.SelectedSector) ItemHitSelectedTile = true;
                if (ItemHitSelectedTile) {
                    builder.Paint(sector, new Identifiable<Sprite>(item.Id, ViewModel.ActiveSprite));
                    builder.Select(sector);
                }
            }
        }

        public override void OnScreenTap(Gesture gesture) {
            var walls = GetWallsUnderScreenPoint(gesture.position);
            // This is null when no wall is under the tap, and the selection then stays as it was.
            var wall = walls.FirstOrDefault();
            if (wall != null) {
                builder.Select(wall);
                lastSelectedSector = wall;
            }
        }

        private List<WallSector> GetWallsUnderScreenPoint(Vector2 screenPoint) {
            var ray = Camera.main.ScreenPointToRay(screenPoint);
            // Hits whose transform has no WallSector component are dropped.
            return Physics.RaycastAll(ray)
                .Select(hit => hit.transform.GetComponent<WallSector>())
                .Where(comp => comp != null).ToList();
        }

        public override void CleanUp() {
            // Deselects the walls before the base class resets the camera zoom limits.
            builder.Deselect();
            base.CleanUp();
        }
    }
}
