/*
 * Lays out the four walls of a resizable room from a shared sizes object: the inner faces, outer
 * faces, top caps, colliders and two navmesh obstacles. Init must run first with a non-null
 * parent, because it fills the per-side arrays by child name and stores the sizes object. Update
 * then re-reads the sizes and repositions everything. It can be called again whenever the room
 * size changes. GetVisibility produces one flag per side from a view point, and UpdateVisibility
 * applies those flags to the inner walls and top caps.
 */
using UnityEngine;

namespace View.Rooms.SideBySideExpandRoom

{

    public class ClubViewWalls
    {
        #region Private
        /// <summary>
        /// All four arrays are indexed 0..3 and map to children named with suffixes 1..4, so index
        /// i always refers to the same side across arrays.
        /// </summary>
        TiledSpriteRenderer[] wall = new TiledSpriteRenderer[4];
        TiledSpriteRenderer[] wallOut = new TiledSpriteRenderer[4];
        GameObject[] top = new GameObject[4];
        Transform[] collider = new Transform[4];
        UnityEngine.AI.NavMeshObstacle wall2Obstacle;
        UnityEngine.AI.NavMeshObstacle wall3Obstacle;
        SideBySideExpandRoomViewSizes sz;
        #endregion

        #region Public
        public void Init(Transform parent, SideBySideExpandRoomViewSizes _sz)
        {
            sz = _sz;
            if (parent != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Names start at 1, hence i + 1: index 0 looks up Wall1 and Wall1_Out.
                    wall[i] = parent.GetComponentInChild<TiledSpriteRenderer>(string.Format("Wall{0}", i + 1));
                    wallOut[i] = parent.GetComponentInChild<TiledSpriteRenderer>(string.Format("Wall{0}_Out", i + 1));
                    top[i] = parent.Find("WallTop" + (i + 1)).gameObject;

                    // The collider is a child of the inner wall, so its scale combines with the
                    // wall's own scale; Update divides by that scale to compensate.
                    collider[i] = wall[i].transform.Find("Collider");               
                }
                wall2Obstacle = parent.GetComponentInChild<UnityEngine.AI.NavMeshObstacle>("Wall2_Obstacle");
                wall3Obstacle = parent.GetComponentInChild<UnityEngine.AI.NavMeshObstacle>("Wall3_Obstacle");
            }
        }

        public void Update()
        {
            Vector2 sizeGeom = sz.sizeGeom;
            Vector2 sizeCells = sz.sizeCells;
            Vector2 maxSizeCells = sz.maxSizeCells;
            Vector2 halfSizeGeom = sizeGeom * 0.5f;
            float cellSize = sz.cellSize;

            Vector3 wall1StartScale = new Vector3(sz.wallHeight, sz.wallHeight, 1.0f);
            Vector3 wall2StartScale = new Vector3(sz.wallHeight, sz.wallHeight, 1.0f);
            // The sprite repeats once per six cells, so a 12-cell side tiles 2 times. Walls 0 and
            // 2 run along x, and walls 1 and 3 along y.
            Vector2 wall1Tiling = new Vector2(sizeCells.x / 6.0f, 1.0f);
            Vector2 wall2Tiling = new Vector2(sizeCells.y / 6.0f, 1.0f);
            // Inner faces are inset by one wall width. With sizeGeom (10,8) and wallWidth 1, the
            // centers are (6,h/2,1), (11,h/2,5), (6,h/2,9) and (1,h/2,5).
            Vector3 w1StartPos = new Vector3(sz.wallWidth + halfSizeGeom.x, sz.wallHeight * 0.5f, sz.wallWidth);
            Vector3 w2StartPos = new Vector3(sz.wallWidth + sizeGeom.x, sz.wallHeight * 0.5f, halfSizeGeom.y + sz.wallWidth);
            Vector3 w3StartPos = new Vector3(sz.wallWidth + halfSizeGeom.x, sz.wallHeight * 0.5f, sizeGeom.y + sz.wallWidth);
            Vector3 w4StartPos = new Vector3(sz.wallWidth, sz.wallHeight * 0.5f, halfSizeGeom.y + sz.wallWidth); ;

            SideBySideExpandRoomPlaneResizer.UpdatePlane(wall[0], wall1StartScale, w1StartPos, wall1Tiling);
            SideBySideExpandRoomPlaneResizer.UpdatePlane(wall[1], wall2StartScale, w2StartPos, wall2Tiling);
            SideBySideExpandRoomPlaneResizer.UpdatePlane(wall[2], wall1StartScale, w3StartPos, wall1Tiling);
            SideBySideExpandRoomPlaneResizer.UpdatePlane(wall[3], wall2StartScale, w4StartPos, wall2Tiling);

            // Outer faces sit one more wall width outward, so each inner/outer pair brackets a
            // wall of thickness wallWidth. With the same numbers they are at z=0, x=12, z=10 and
            // x=0.
            w1StartPos = new Vector3(sz.wallWidth + halfSizeGeom.x, sz.wallHeight * 0.5f, 0);
            w2StartPos = new Vector3(sz.wallWidth * 2 + sizeGeom.x, sz.wallHeight * 0.5f, halfSizeGeom.y + sz.wallWidth);
            w3StartPos = new Vector3(sz.wallWidth + halfSizeGeom.x, sz.wallHeight * 0.5f, sizeGeom.y + sz.wallWidth * 2);
            w4StartPos = new Vector3(0, sz.wallHeight * 0.5f, halfSizeGeom.y + sz.wallWidth);

            SideBySideExpandRoomPlaneResizer.UpdatePlane(wallOut[0], wall1StartScale, w1StartPos, wall1Tiling);
            SideBySideExpandRoomPlaneResizer.UpdatePlane(wallOut[1], wall2StartScale, w2StartPos, wall2Tiling);
            SideBySideExpandRoomPlaneResizer.UpdatePlane(wallOut[2], wall1StartScale, w3StartPos, wall1Tiling);
            SideBySideExpandRoomPlaneResizer.UpdatePlane(wallOut[3], wall2StartScale, w4StartPos, wall2Tiling);

            float wallWidth = sz.wallWidth;

            // Top caps are wallWidth across and as long as their side: sizeGeom.x for caps 0 and
            // 2, and sizeGeom.y for caps 1 and 3.
            Vector3 topStartScale = new Vector3(wallWidth, sizeGeom.x, 1.0f); 
            Vector3 top2StartScale = new Vector3(wallWidth, sizeGeom.y, 1.0f);
            Vector4 wallTiling = new Vector4(1, cellSize * 0.5f, 0, 0);
            Vector4 wall2Tiling = new Vector4(1, cellSize * 0.5f, 0, 0);

            // The outer-face positions are reused, raised to the wall top and pushed a further
            // half width outward along each side's normal. For example, cap 0 moves from z=0 to
            // z=-0.5 when wallWidth is 1.
            w1StartPos.y = sz.wallHeight;
            w1StartPos.z -= sz.wallWidth * 0.5f;
            w2StartPos.y = sz.wallHeight;
            w2StartPos.x += sz.wallWidth * 0.5f;
            w3StartPos.y = sz.wallHeight;
            w3StartPos.z += sz.wallWidth * 0.5f;
            w4StartPos.y = sz.wallHeight;
            w4StartPos.x -= sz.wallWidth * 0.5f;

            SideBySideExpandRoomPlaneResizer.UpdatePlane(top[0], topStartScale, w1StartPos, wallTiling);
            SideBySideExpandRoomPlaneResizer.UpdatePlane(top[1], top2StartScale, w2StartPos, wall2Tiling);
            SideBySideExpandRoomPlaneResizer.UpdatePlane(top[2], topStartScale, w3StartPos, wallTiling);
            SideBySideExpandRoomPlaneResizer.UpdatePlane(top[3], top2StartScale, w4StartPos, wall2Tiling);

            // The collider's x scale is the side length divided by the wall's current local y
            // scale. A 10-unit side on a wall scaled 2 gives 5, so the product spans the full
            // side.
            for (int i = 0; i < 4; i++)
            {
                float scale = i % 2 == 0 ? sz.sizeGeom.x : sz.sizeGeom.y;
                scale /= wall[i].transform.localScale.y;
                Vector3 v = new Vector3(scale, 1, 1);
                collider[i].localScale = v;
            }

            // The Wall2 obstacle fills the band between the current depth and maxSizeCells.y. With
            // sizeCells.y 6, maxSizeCells.y 10 and cellSize 1, the center z is 8 plus 0.75 wall
            // widths, and the depth is 4. The 0.0001 floor keeps the size positive when the room
            // is at full size.
            if (wall2Obstacle != null)
            {

                wall2Obstacle.center = new Vector3(
                    maxSizeCells.x * 0.5f * cellSize + sz.wallWidth * 0.5f,
                    wall2Obstacle.center.y,
                    (sizeCells.y + (maxSizeCells.y - sizeCells.y) * 0.5f) * cellSize + sz.wallWidth * 3 / 4);
                wall2Obstacle.size = new Vector3(
                    System.Math.Max(0.0001f, maxSizeCells.x * cellSize - sz.wallWidth),
                    wall2Obstacle.size.y,
                    System.Math.Max(0.0001f, (maxSizeCells.y - sizeCells.y) * cellSize));
                wall2Obstacle.gameObject.SetActive(true);
            }
            // This is the same band logic along x, for the width not yet unlocked. Its vertical
            // center and height are taken from the Wall2 obstacle.
            if (wall3Obstacle != null)
            {
                wall3Obstacle.center = new Vector3(
                    (sizeCells.x + (maxSizeCells.x - sizeCells.x) * 0.5f) * cellSize + sz.wallWidth * 3 / 4,
                    wall2Obstacle.center.y,
                    maxSizeCells.y * 0.5f * cellSize + sz.wallWidth * 0.5f);
                wall3Obstacle.size = new Vector3(
                    System.Math.Max(0.0001f, (maxSizeCells.x - sizeCells.x) * cellSize),
                    wall2Obstacle.size.y,
                    System.Math.Max(0.0001f, maxSizeCells.y * cellSize - sz.wallWidth));
                wall3Obstacle.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// A new array is built on each call, one entry per side in wall order.
        /// </summary>
        public bool[] GetVisibility(Vector3 viewPoint)
        {
            bool[] visibility = new bool[4];
            for (int i = 0; i < 4; i++)
            {
                visibility[i] = IsWallVisible(i, viewPoint);
            }

            return visibility;
        }

        /// <summary>
        /// A wall counts as visible when the view point lies more than 90 degrees from the wall's
        /// forward vector, i.e. on the opposite side from where it faces. Indices above 3 give
        /// false. Outside play mode every wall reports visible.
        /// </summary>
        public bool IsWallVisible(int wallIdx, Vector3 viewPoint)
        {
            if (wallIdx > 3)
                return false;
            if (Application.isPlaying)
            {
                Vector3 wallForward = wall[wallIdx].transform.forward;
                Vector3 viewVector = viewPoint - wall[wallIdx].transform.position;

                return (Vector3.Angle(wallForward, viewVector) > 90f);
            }
            else
                return true;
        }

        /// <summary>
        /// The array needs at least four entries. Only the inner renderer component is switched, so
        /// its child collider stays active, while each top cap object is activated or deactivated
        /// as a whole.
        /// </summary>
        public void UpdateVisibility(bool[] visibility)
        {
            for (int i = 0; i < 4; i++)
            {
                wall[i].enabled = visibility[i];
                top[i].SetActive(visibility[i]);
            }
        }

        /// <summary>
        /// A null sprite leaves the current one in place. Only inner walls receive the sprite;
        /// outer faces keep theirs. Each wall is refreshed after assignment.
        /// </summary>
        public void SetSprite(Sprite wallSprite)
        {
            if (wallSprite == null)
                return;
            for (int i = 0; i < 4; i++)
            {
                wall[i].sprite = wallSprite;
                wall[i].UpdateAll();
            }
        }

        /// <summary>
        /// Outer faces are toggled as whole objects, independent of the per-wall visibility flags.
        /// </summary>
        public void ShowOut(bool show)
        {
            for (int i = 0; i < 4; i++)
            {
                wallOut[i].gameObject.SetActive(show);
            }
        }
        #endregion
    }
}
