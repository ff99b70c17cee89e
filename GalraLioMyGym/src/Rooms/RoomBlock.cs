using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;
using UnityEngine;

namespace GalraLio.MyGym.Rooms
{
    /// <summary>
    /// One unlocked block of a block-grid room: its place in the grid of blocks, the floor item
    /// painted on each of its tiles and the wall item painted on each of its wall sectors. Item
    /// id 0 means "nothing painted": the view then shows its default sprite. Sprites are loaded by
    /// PrepareResources and kept with the block.
    /// </summary>
    public class RoomBlock
    {
        public RoomCoordinates Coordinates { get; }

        /// <summary>Size of the block in floor tiles.</summary>
        public RoomCoordinates Size { get; }

        private readonly int[] floorTiles;
        private int defaultWall;
        private readonly Dictionary<int, int> walls;

        private readonly Dictionary<int, Sprite> floorSprites = new Dictionary<int, Sprite>();
        private readonly Dictionary<int, Sprite> wallSprites = new Dictionary<int, Sprite>();
        private IResourcesProvider resourcesProvider;

        public RoomBlock(RoomCoordinates coordinates, RoomCoordinates size)
        {
            Coordinates = coordinates;
            Size = size;
            floorTiles = new int[size.GetSquare()];
            walls = new Dictionary<int, int>();
        }

        public RoomBlock(RoomBlockSave save, RoomCoordinates size) : this(save.coordinates, size)
        {
            if (save.floorTiles != null)
                System.Array.Copy(save.floorTiles, floorTiles, System.Math.Min(save.floorTiles.Length, floorTiles.Length));
            defaultWall = save.defaultWall;
            if (save.walls != null)
                foreach (var pair in save.walls)
                    walls[pair.Key] = pair.Value;
        }

        public RoomBlockSave Serialize()
        {
            return new RoomBlockSave
            {
                coordinates = Coordinates,
                floorTiles = (int[])floorTiles.Clone(),
                defaultWall = defaultWall,
                walls = new Dictionary<int, int>(walls)
            };
        }

        /// <summary>Loads the sprites of every item painted on this block.</summary>
        public async Task PrepareResources(IResourcesProvider provider)
        {
            resourcesProvider = provider;
            foreach (var id in floorTiles.Where(id => id != 0).Distinct())
                await LoadFloorSprite(id);
            foreach (var id in walls.Values.Append(defaultWall).Where(id => id != 0).Distinct())
                await LoadWallSprite(id);
        }

        public void PaintFloor(RoomCoordinates tile, int itemId)
        {
            int index = TileIndex(tile);
            if (index < 0)
                return;
            floorTiles[index] = itemId;
            if (itemId != 0 && !floorSprites.ContainsKey(itemId))
                _ = LoadFloorSprite(itemId);
        }

        public void PaintWall(WallSector sector, int itemId)
        {
            walls[sector.Id.SerializedValue()] = itemId;
            if (itemId != 0 && !wallSprites.ContainsKey(itemId))
                _ = LoadWallSprite(itemId);
        }

        /// <summary>The sprite painted on a tile (block-local coordinates), or null for none.</summary>
        public Sprite GetFloorSprite(RoomCoordinates tile)
        {
            int index = TileIndex(tile);
            if (index < 0 || floorTiles[index] == 0)
                return null;
            floorSprites.TryGetValue(floorTiles[index], out var sprite);
            return sprite;
        }

        /// <summary>The sprite painted on a wall sector, else the block's default wall, or null for none.</summary>
        public Sprite GetWallSprite(WallSector sector)
        {
            if (!walls.TryGetValue(sector.Id.SerializedValue(), out var id))
                id = defaultWall;
            if (id == 0)
                return null;
            wallSprites.TryGetValue(id, out var sprite);
            return sprite;
        }

        private int TileIndex(RoomCoordinates tile)
        {
            if (!tile.IsInConstraints(Size))
                return -1;
            return tile.y * Size.x + tile.x;
        }

        private async Task LoadFloorSprite(int id)
        {
            if (resourcesProvider == null)
                return;
            floorSprites[id] = await resourcesProvider.GetFloorSpriteAsync(id);
        }

        private async Task LoadWallSprite(int id)
        {
            if (resourcesProvider == null)
                return;
            wallSprites[id] = await resourcesProvider.GetWallSpriteAsync(id);
        }
    }
}
