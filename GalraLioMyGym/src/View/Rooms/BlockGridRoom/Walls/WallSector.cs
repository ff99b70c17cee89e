/*
 * Holds a wall piece's sprite and identity. The sprite is read and written through a
 * TiledSpriteRenderer on the same object, fetched in Awake. InitWith builds the id from the owning
 * border plus the editor-set number. WallSectorId packs type, rotation and number into one int.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Rooms;
using GalraLio.Shared.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls
{
    public class WallSector : MonoBehaviour
    {
        [Tooltip("Manually set Id to identificate wall sector inside big wall part")]
        [SerializeField][EditorAssigned] protected int number;

        private TiledSpriteRenderer renderer;

        public virtual WallSectorId Id { get; private set; }

        public bool IsCurrentlyVisible => renderer.GetComponent<Renderer>().enabled;

        private void Awake()
        {
            renderer = GetComponent<TiledSpriteRenderer>();
        }

        public void InitWith(BorderSector sector)
        {
            // Column maps to RoomBlock's x and Row to its y.
            Id = new WallSectorId
            {
                Number = number,
                Type = sector.Type,
                Rotation = sector.Rotation,
                RoomBlock = new RoomCoordinates(sector.Position.Column, sector.Position.Row)
            };
        }

        public Sprite Sprite
        {
            get { return renderer.sprite; }
            set { renderer?.SetSprite(value); }
        }
    }

    public struct WallSectorId
    {
        public int Number { get; set; }

        public RoomCoordinates RoomBlock { get; set; }
        public Rotation Rotation { get; set; }
        public BorderType Type { get; set; }

        public int SerializedValue()
        {
            // Type takes bits 0-2, Rotation bits 3-4 and Number bit 5 upward; type 2, rotation 3
            // and number 1 give 2 | 24 | 32 = 58. RoomBlock is left out.
            return (int) Type | ((int) Rotation << 3) | (Number << 5);
        }

        public override string ToString()
        {
            return $"{Type}/{Rotation} at {RoomBlock}";
        }
    }
}
