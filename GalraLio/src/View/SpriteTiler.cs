/*
 * On Awake, replaces one sprite renderer with a grid of child copies of its sprite, each scaled to
 * a cell size, then hides the original. The copies are offset down and to the left of the object's
 * position, so the sprite pivot is expected at the top right.
 */
using UnityEngine;

namespace View
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteTiler : MonoBehaviour
    {
        private SpriteRenderer sprite;
        public float gridX = 0;
        public float gridY = 0;

        void Awake()
        {
            sprite = GetComponent<SpriteRenderer>();

            if (!SpritePivotAlignment.GetSpriteAlignment(gameObject).Equals(SpriteAlignment.TopRight))
            {
                Debug.LogError("You forgot change the sprite pivot to Top Right.");
            }

            // This is the sprite's size before the object's own scale is applied.
            Vector2 size = new Vector2(sprite.bounds.size.x / transform.localScale.x, sprite.bounds.size.y / transform.localScale.y);
            Vector3 newScale = new Vector3(1, 1, 1);

            // gridX is the number of cells across. With a bounds width of 8 and gridX 4, cells are
            // 2 wide; if the unscaled width is 4, the clone x scale is 0.5. A value of 0 keeps the
            // natural width.
            if (gridX != 0)
            {
                float newX = sprite.bounds.size.x / gridX;
                newScale.x = newX / size.x;
                size.x = newX;
            }
            if (gridY != 0)
            {
                float newY = sprite.bounds.size.y / gridY;
                newScale.y = newY / size.y;
                size.y = newY;
            }

            // A template object that is cloned for every cell and destroyed afterwards.
            GameObject copy = new GameObject();
            SpriteRenderer copyRenderer = copy.AddComponent<SpriteRenderer>();

            copy.transform.position = transform.position;
            copyRenderer.sprite = sprite.sprite;

            // Rows continue while the row's offset is below the rounded total height. A height of
            // 8 with 2-unit cells gives rows 0 through 3, and columns follow the same rule across
            // the width.
            int totalHeight = (int)Mathf.Round(sprite.bounds.size.y);
            for (int row = 0; row * size.y < totalHeight; row++)
            {
                int totalWidth = (int)Mathf.Round(sprite.bounds.size.x);
                for (int column = 0; column * size.x < totalWidth; column++)
                {
                    GameObject clone = Instantiate(copy);
                    clone.transform.position = transform.position - new Vector3(size.x * column, size.y * row, 0);
                    clone.transform.localScale = newScale;
                    clone.transform.parent = transform;
                }
            }
            Destroy(copy);
            // Only the original renderer is disabled; the parented clones remain visible.
            sprite.enabled = false;
        }
    }
}
