/*
 * Places the pieces around each of the four room corners from sz.corners: a top cap at wall
 * height, a cap at base height, and four upright faces around the corner post. Init finds the
 * child objects by index. Update lays them out after every size change. UpdateVisibility switches
 * them on or off from the per-side flags the walls produce.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace View.Rooms.SideBySideExpandRoom
{
    public class SideBySideExpandRoomViewCorners
    {
        private GameObject[] topCorner = new GameObject[4];
        private GameObject[] baseTopCorner = new GameObject[4];
        private GameObject[,] corner = new GameObject[4,4];

        private SideBySideExpandRoomViewSizes sz = null;

        public SideBySideExpandRoomViewCorners()
        {
        }

        public void Init(Transform parent, SideBySideExpandRoomViewSizes _buildingSz)
        {
            this.sz = _buildingSz;
            if(parent != null)
            {
                for (int i = 0; i < 4; ++i)
                {
                    this.topCorner[i] = parent.Find("WallTopCorner" + (i + 1)).gameObject;
                    this.baseTopCorner[i] = parent.Find("WallBaseTopCorner" + (i + 1)).gameObject;
                    for (int j = 0; j < 4; ++j)
                    {
                        this.corner[i, j] = parent.Find("WallCorner" + (i + 1) + (j + 1)).gameObject;
                    }
                }
            }
        }

        public void Update()
        {
            for (int i = 0; i < 4; ++i)
            {
                this.UpdateTopCorner(i);
                this.UpdateBaseTopCorner(i);
                this.UpdateCorner(i);
            }
        }

        /// <summary>
        /// Sets a square cap, wallWidth on each edge, over a corner at the given height. The
        /// texture scale is set on the shared material, so it reaches every renderer using that
        /// material.
        /// </summary>
        void UpdateTopCorner_(GameObject plane, int idx, float height)
        {
            var scale = new Vector3(sz.wallWidth, sz.wallWidth, 1);
            var tex = new Vector2(1, 1);
            var corner_ = sz.corners[idx];
            var pos = new Vector3(corner_.center.x, height, corner_.center.y);

            plane.transform.localScale = scale;
            plane.transform.localPosition = pos;
            plane.GetComponent<MeshRenderer>().sharedMaterial.mainTextureScale = tex;
        }

        public void UpdateTopCorner(int idx)
        {
            var plane = this.topCorner[idx];
            UpdateTopCorner_(plane, idx, sz.wallHeight);
        }

        public void UpdateBaseTopCorner(int idx)
        {
            var plane = this.baseTopCorner[idx];
            UpdateTopCorner_(plane, idx, sz.baseHeight);
        }

        /// <summary>
        /// Places the four faces at mid wall height on the edges of the corner square: 0 at low y,
        /// 1 at high x, 2 at high y, 3 at low x. For example, corner 2 at (0.96, 0.96) with width
        /// 0.06 gives faces at z 0.96, x 1.02, z 1.02 and x 0.96.
        /// </summary>
        public void UpdateCorner(int idx)
        {
            var side = sz.corners[idx];

            var pos = new Vector3(side.center.x, sz.wallHeight / 2, side.y);
            this.corner[idx, 0].transform.localPosition = pos;

            pos.x = side.xMax;
            pos.z = side.center.y;
            this.corner[idx, 1].transform.localPosition = pos;

            pos.x = side.center.x;
            pos.z = side.yMax;
            this.corner[idx, 2].transform.localPosition = pos;

            pos.x = side.x;
            pos.z = side.center.y;
            this.corner[idx, 3].transform.localPosition = pos;
        }

        /// <summary>
        /// Each corner joins two sides and stays visible if either side is. For example, corner 0
        /// at the origin joins side 0 and side 3.
        /// </summary>
        public void UpdateVisibility(bool[] visibility)
        {
            SetVisible(0, visibility[0] || visibility[3]);
            SetVisible(1, visibility[0] || visibility[1]);
            SetVisible(2, visibility[1] || visibility[2]);
            SetVisible(3, visibility[2] || visibility[3]);
        }

        /// <summary>
        /// Caps at base height are not touched here, so they keep whatever state they already had.
        /// </summary>
        private void SetVisible(int idx, bool visibility)
        {
            this.topCorner[idx].SetActive(visibility);
            for (int i = 0; i < 4; ++i)
            {
                this.corner[idx, i].SetActive(visibility);
            }
        }
    }
}
