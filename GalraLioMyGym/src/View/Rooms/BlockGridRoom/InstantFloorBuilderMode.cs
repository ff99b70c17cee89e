/*
 * Paints floor tiles immediately as UI Images under an "Instant" RectTransform that sits beneath
 * the builder's floor parent. Reset has to run before painting, because new tiles are parented to
 * that container. PaintTile gets the cached Image for a coordinate or creates it lazily, swaps its
 * sprite, and can play a punch-scale animation. GetTileSprite reads the cached sprite back.
 */
using DG.Tweening;
using GalraLio.MyGym.Rooms;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    public class InstantFloorBuilderMode : FloorBuilderMode
    {
        public InstantFloorBuilderMode(FloorBuilder builder) : base(builder) { }
        
        public override FloorBuilderModeType Type
        {
            get { return FloorBuilderModeType.Instant; }
        }

        private RectTransform parent;
        private string layerName = "WorldFloor";
        private string parentName = "Instant";
        
        /// <summary>
        /// Reuses an existing "Instant" child so repeated resets do not stack containers; a new one
        /// gets the WorldFloor layer and an empty tile cache, as the old tiles went with the old
        /// root.
        /// </summary>
        public override void Reset() 
        {
            parent = Builder.FloorParent.Find(parentName)?.GetComponent<RectTransform>();
            if (parent == null)
            {
                parent = new GameObject(parentName).AddComponent<RectTransform>();
                parent.transform.SetParent(Builder.FloorParent, false);
                parent.gameObject.layer = LayerMask.NameToLayer(layerName); 
                tiles.Clear();
            }
        }

        /// <summary>
        /// Cache of created tiles; a coordinate keeps its Image until a reset makes a new
        /// container.
        /// </summary>
        private System.Collections.Generic.IDictionary<RoomCoordinates, Image> tiles = new System.Collections.Generic.Dictionary<RoomCoordinates, Image>();

        public override void PaintTile(RoomCoordinates coordinates, Sprite floor, bool animate)
        {
            var t = GetOrCreateTile(coordinates);
            // Painting the same sprite again returns early, so the tile is neither reassigned nor
            // re-animated.
            if (t.sprite == floor)
            {
                return;
            }

            t.sprite = floor;
            // A tile that is already tweening gets no new punch, so no punch starts from a scale
            // another tween is still changing. Moving the tile to last sibling draws it above its
            // neighbours while it scales.
            if (animate && !DOTween.IsTweening(t.transform))
            {
                t.transform.SetAsLastSibling();
                t.transform.DOPunchScale(t.transform.localScale * 0.2f, 0.35f, 1).SetEase(Ease.OutExpo);
            }
        }
        
        private Image GetOrCreateTile(RoomCoordinates coordinates)
        {
            if (tiles.ContainsKey(coordinates))
            {
                return tiles[coordinates];
            }

            var scale = Builder.Conductor.coordsMapper.cellSize;
            var go = new GameObject($"#({coordinates.x}, {coordinates.y})") { layer = LayerMask.NameToLayer(layerName)};
            var rectTransform = go.AddComponent<RectTransform>();
            // Tile edge measured in cells is blockSize divided by tiles per block. For example, 4
            // / 2 gives 2, so the rect is 2x2 before the cellSize scale is applied below.
            var tilesScale = Builder.Conductor.RoomSetupDataInfo.blockSize / Builder.Conductor.RoomSetupDataInfo.FloorTilesCount;
            rectTransform.sizeDelta = Vector2.one * tilesScale;
            var image = go.AddComponent<Image>();
            // The tile is parented with worldPositionStays false and its world position is then
            // set directly, so placement comes from RoomCoordinatesToWorldPosition and not from
            // the container's offset.
            go.transform.SetParent(parent.transform, false);
            go.transform.localScale = Vector3.one * scale;
            go.transform.position = Builder.RoomCoordinatesToWorldPosition(coordinates);
            // The tile is cached so later paints reuse this Image instead of creating duplicates.
            tiles[coordinates] = image;
            return image;
        }

        public override Sprite GetTileSprite(RoomCoordinates coordinates)
        {
            if (tiles.ContainsKey(coordinates))
            {
                return tiles[coordinates].sprite;
            }
            // An uncached coordinate returns null, meaning nothing has been painted there since
            // the container was last created.
            return null;
        }
    }
}
