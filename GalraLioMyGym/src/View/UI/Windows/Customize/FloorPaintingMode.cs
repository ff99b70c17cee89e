/*
 * Lets the player repaint a room's floor tiles with floor items from that room's shop. Start loads
 * the room, its view and the view's floor painter, then wraps each floor shop item in a draggable
 * option whose drag, touch-up and tap events come back to the handlers here. A drag only starts
 * painting once the pointer passes over the selected tile; after that it paints each tile under
 * the pointer. Touch-up or tap completes the part and returns to shop mode. Commit sends the
 * painter's steps to the room, and revert reselects the last recorded tile before asking the
 * painter to revert.
 */
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.Shared.Views.UI;
using GalraLio.Shared.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Customize
{
	public class FloorPaintingMode : GymPaintingMode
	{
		private IFloorBuilder painter;

		public FloorPaintingMode(GymCustomizeViewModel viewModel) : base(viewModel)
		{

		}

		public override GymCustomizationType Type => GymCustomizationType.FloorPainting;

		public override bool IsCustomizingFloors => true;

		public override void Start()
		{
			base.Start();
			// Room, RoomView and painter are set only here, so every handler below needs Start to
			// have run first.
			Room = RoomManager.Get(ViewModel.Room);
			RoomView = RoomManager.GetView(ViewModel.Room);
			painter = RoomView.FloorPainter;
			CenterCameraIfNeeded();
			List<FloorShopItem> items = ShoppingProvider.GetShopForRoom(ViewModel.Room).GetItems<FloorShopItem>();
			List<TypedDraggableOptions> uiDragPoolTiles = new List<TypedDraggableOptions>();
			foreach (FloorShopItem shopItem in items)
			{
				// Locked items are still listed but disabled, and the sprite is a delegate, so it
				// is loaded only when the pool calls it.
				TypedDraggableOptions<InteriorShopItem> options = new TypedDraggableOptions<InteriorShopItem>
				{
					Thing = shopItem, 
					Sprite = () => shopItem.GetSprite(),
					Enabled = !shopItem.GetLock().IsLocked, 
					IsNew = shopItem.IsNew, 
					OnItemSeen = () => ShoppingProvider.MarkNewItemsAsSeen(shopItem.Type, shopItem.Id)
				};
				options.Dragging += OnItemDragging;
				options.DragStarted += OnItemDragStarted;
				options.TouchUp += OnTouchUp;
				options.Tapped += OnItemTapped;
				
				uiDragPoolTiles.Add(options);
			}
			
			ViewModel.UpdatePool(uiDragPoolTiles);
		}
			
		/// <summary>
		/// Taps on items not yet bought do nothing; a bought item paints the selected tile at once,
		/// completes the part and leaves for shop mode.
		/// </summary>
		async void OnItemTapped(InteriorShopItem item)
		{
			if(!item.AlreadyBought) return;
			painter.PaintTile(painter.SelectedTile, new Identifiable<Sprite>(item.Id, await item.GetSprite()), true);
			
			await CompletePaintingPart(item);
			ViewModel.SwitchToShopMode();
		}
		
		async void OnTouchUp(InteriorShopItem item)
		{
			// ItemHitSelectedTile is set by ProcessItemDrag, so only a drag that reached the
			// selected tile completes a part; the flag is reset so the next drag must reach it
			// again.
			if (ItemHitSelectedTile)
			{
				await CompletePaintingPart(item);
			}

			ItemHitSelectedTile = false;
			ViewModel.SwitchToShopMode();
		}

		/// <summary>
		/// Tile under the pointer on the previous drag event, used to bridge skipped tiles; it
		/// holds InvalidPosition after the pointer leaves the floor or enters a locked block.
		/// </summary>
		private RoomCoordinates previousPoint = RoomCoordinates.InvalidPosition;
		/// <summary>
		/// Tile restored on revert; set by taps, by commits and by the home-focus fallback.
		/// </summary>
		private RoomCoordinates lastSelectedTile = RoomCoordinates.InvalidPosition;

		protected override void RevertChanges()
		{
			// The selection is restored first, so after the revert the painter is left on the last
			// tapped, committed or home-focus tile.
			painter.Select(lastSelectedTile);
			painter.Revert();
		}

		protected override void CommitAndSave()
		{
			// Recorded before Commit, so a later revert reselects the tile that was selected at
			// this commit.
			lastSelectedTile = painter.SelectedTile;
			List<FloorPaintStep> committedChanges = painter.Commit();
			Room.CommitFloorChanges(committedChanges);
		}

		protected override CameraMovement PrepareInitialCameraFocus(Vector3 centerPointOnFloor)
		{
			var movement = new CameraMovement
			{
				Zoom = 1f
			};

			// An unlocked tile at the center is selected and the camera position stays unset;
			// otherwise the camera moves to the home focus and that tile is selected and recorded.
			RoomCoordinates tile = GetFloorTileCoordinates(centerPointOnFloor);
			
			if (tile != RoomCoordinates.InvalidPosition)
			{
				painter.Select(tile);
			}
			else
			{
				movement.Position = RoomView.HomeFocusPosition;
				RoomCoordinates homeFocusTile = GetFloorTileCoordinates(RoomView.HomeFocusPosition);
				painter.Select(homeFocusTile);
				lastSelectedTile = homeFocusTile;
			}

			return movement;
		}
	
		protected override async void ProcessItemDrag(IUiDragGoal uiDragGoal, InteriorShopItem interiorShopItem,
			Vector3 point)
		{
			// Example: previousPoint (2,2) and floorCoords (2,5) are neither neighbours nor equal,
			// so every tile LineFrom yields between them is painted; at (2,3), a neighbour, only
			// (2,3) is painted.
			RoomCoordinates floorCoords = GetFloorTileCoordinates(GetWorldPointOnFloorUnder(point));
			if (floorCoords != RoomCoordinates.InvalidPosition)
			{
				if (painter.SelectedTile == floorCoords)
				{
					ItemHitSelectedTile = true;
				}

				if (ItemHitSelectedTile)
				{
					Sprite sprite = await interiorShopItem.GetSprite();
					if (previousPoint != RoomCoordinates.InvalidPosition && !previousPoint.IsNeighbourTo(floorCoords) &&
					    previousPoint != floorCoords)
					{
						//Fill in line between these points
						foreach (var linePoint in floorCoords.LineFrom(previousPoint))
						{
							painter.PaintTile(linePoint, new Identifiable<Sprite>(interiorShopItem.Id, sprite), true);
						}
					}
					else
					{
						painter.PaintTile(floorCoords, new Identifiable<Sprite>(interiorShopItem.Id, sprite), true);
					}
					painter.Select(floorCoords);
				}
			}

			// Stored even when invalid, so the first valid tile after the pointer leaves the floor
			// is painted alone instead of being bridged.
			previousPoint = floorCoords;
		}

		public override void OnScreenTap(Gesture gesture)
		{
			var floorCoords = GetFloorTileCoordinates(GetWorldPointOnFloorUnder(gesture.position));
			if (floorCoords != RoomCoordinates.InvalidPosition)
			{
				painter.Select(floorCoords);
				lastSelectedTile = floorCoords;
			}
		}

		private RoomCoordinates GetFloorTileCoordinates(Vector3 floorPoint)
		{
			// A point of negative infinity is the sign that no floor lay under the screen point.
			if(floorPoint.Equals(Vector3.negativeInfinity))
				return RoomCoordinates.InvalidPosition;
			
			RoomCoordinates coords = RoomView.GetFloorCoordinates(floorPoint);
			RoomCoordinates block = RoomView.GetBlockIndex(coords);
			// Tiles in locked blocks count as invalid, so drags, taps and the initial focus all
			// ignore locked areas.
			return Room.IsBlockUnlocked(block) ? coords : RoomCoordinates.InvalidPosition;
		}

		public override void CleanUp()
		{
			// Clears the painter's selection before the base cleanup runs.
			painter.Select(RoomCoordinates.InvalidPosition);
			base.CleanUp();
		}
	}
}
