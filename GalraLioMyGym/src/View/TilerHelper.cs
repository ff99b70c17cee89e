/*
 * Fills a sprite's scaled area with copies of the sprite, either at their own size or at a grid
 * cell size, instead of stretching one sprite. SpriteTiler checks that the pivot is top right
 * using SpritePivotAlignment. It then builds the tiles as children in Awake and hides its own
 * renderer.
 */
namespace GalraLio.MyGym.View
{
    using JetBrains.Annotations;
    using UnityEngine;

    public static class SpritePivotAlignment
    {
        /// <summary>
        /// Adds a BoxCollider2D, which fits itself to the sprite, and reads the pivot from the
        /// collider's offset. A top-right pivot puts the sprite's centre left of and below it, so
        /// both offset parts are negative.
        /// </summary>
        public static SpriteAlignment GetSpriteAlignment(GameObject SpriteObject)
        {
            BoxCollider2D _collider = SpriteObject.AddComponent<BoxCollider2D>();

            float _x = _collider.offset.x;
            float _y = _collider.offset.y;

            if (_x > 0 && _y < 0)
                return SpriteAlignment.TopLeft;
            else if (_x < 0 && _y < 0)
                return SpriteAlignment.TopRight;
            else if (_x == 0 && _y < 0)
                return SpriteAlignment.TopCenter;
            else if (_x > 0 && _y == 0)
                return SpriteAlignment.LeftCenter;
            else if (_x < 0 && _y == 0)
                return SpriteAlignment.RightCenter;
            else if (_x > 0 && _y > 0)
                return SpriteAlignment.BottomLeft;
            else if (_x < 0 && _y > 0)
                return SpriteAlignment.BottomRight;
            else if (_x == 0 && _y > 0)
                return SpriteAlignment.BottomCenter;
            else if (_x == 0 && _y == 0)
                return SpriteAlignment.Center;

            return SpriteAlignment.Custom;
        }
    }

    [RequireComponent(typeof (SpriteRenderer))]
    public class SpriteTiler : MonoBehaviour
    {
        //Размер сетки
        public float gridX = 0;
        /// <summary>
        /// A value of zero keeps the sprite's own size on that axis; otherwise the area is split
        /// into that many cells.
        /// </summary>
        public float gridY = 0;

        private SpriteRenderer sprite;

        private void Awake()
        {
            sprite = GetComponent<SpriteRenderer>();

            if (!SpritePivotAlignment.GetSpriteAlignment(gameObject).Equals(SpriteAlignment.TopRight))
            {
                GalraLio.Debug.LogError("You forgot change the sprite pivot to Top Right.");
            }

            // Gives the size of one copy at scale 1, found by removing the transform's scale from
            // the world bounds.
            Vector2 sprite_size = new Vector2(
                sprite.bounds.size.x/transform.localScale.x,
                sprite.bounds.size.y/transform.localScale.y
            );
            Vector3 tile_scale = new Vector3(1, 1, 1);

            if (!(0 == gridX))
            {
                // gx is the width of one cell. For bounds 4 wide with gridX 2, gx is 2, and for a
                // sprite 1 wide the tile x scale becomes 2.
                float gx = sprite.bounds.size.x/gridX;
                tile_scale.x = gx/sprite_size.x;
                sprite_size.x = gx;
            }

            if (!(0 == gridY))
            {
                float gy = sprite.bounds.size.y/gridY;
                tile_scale.y = gy/sprite_size.y;
                sprite_size.y = gy;
            }

            GameObject template = new GameObject();
            SpriteRenderer templateRenderer = template.AddComponent<SpriteRenderer>();
            template.transform.position = transform.position;
            templateRenderer.sprite = sprite.sprite;

            // Rows and columns are counted against the rounded world size, so bounds of 4 by 2
            // with 1 by 1 tiles make 8 tiles. Each tile is placed left and down from the top-right
            // pivot.
            for (int i = 0, max_i = (int) Mathf.Round(sprite.bounds.size.y); i*sprite_size.y < max_i; i++)
                for (int j = 0, max_j = (int) Mathf.Round(sprite.bounds.size.x); j*sprite_size.x < max_j; j++)
                {
                    GameObject tile = Instantiate(template);

                    tile.transform.position = transform.position -
                                            new Vector3(sprite_size.x*j, sprite_size.y*i, 0);
                    tile.transform.localScale = tile_scale;
                    // The tile is parented after its scale is set, and assigning a parent keeps
                    // the world scale, so each tile keeps tile_scale in world space.
                    tile.transform.parent = transform;
                }

            Destroy(template); //Cleanup
            // Hiding the original renderer leaves only the tiles visible.
            sprite.enabled = false;
        }
    }
}
