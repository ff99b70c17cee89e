/*
 * Lays out the wall base around the room. For each of the four sides there is a flat strip on top
 * of the base and an upright outer face, sized and placed from the shared sizes geometry. Init
 * must run first to find the eight child objects. Update reads sz.sides and sizeGeom and sets
 * texture tiling through one reused property block.
 */
using System;
using Data.Room;
using UnityEngine;
using Object = UnityEngine.Object;

namespace View.Rooms.SideBySideExpandRoom
{
    public class SideBySideExpandRoomViewBase
    {
        private MaterialPropertyBlock materialPropBlock;
        private int _MainTex_ST;
        private GameObject[] baseTop = new GameObject[4];
        private GameObject[] baseSide = new GameObject[4];
        private SideBySideExpandRoomViewSizes sz;

        public SideBySideExpandRoomViewBase()
        {
        }

        public void Init(Transform parent, SideBySideExpandRoomViewSizes _sz)
        {
            materialPropBlock = new MaterialPropertyBlock();
            _MainTex_ST = Shader.PropertyToID("_MainTex_ST");

            sz = _sz;
            if(parent != null)
            {
                for (int i = 0; i < 4; ++i)
                {
                    baseTop[i] = parent.Find("WallBaseTop" + (i + 1)).gameObject;
                    baseSide[i] = parent.Find("WallBaseSide" + (i + 1)).gameObject;
                }
            }
        }

        public void Update()
        {
            for (int i = 0; i < 4; ++i)
            {
                UpdateTop(i);
                UpdateSide(i);
            }
        }

        /// <summary>
        /// Odd indices are the sides that run along y. For example, a side 0.9 long gives a strip
        /// 0.06 by 0.9 with 4.5 texture repeats along its length.
        /// </summary>
        private void UpdateTop(int idx)
        {
            var side = sz.sides[idx];

            var pos = new Vector3(side.center.x, sz.baseHeight, side.center.y);
            baseTop[idx].transform.localPosition = pos;

            var sideLen = (idx % 2) != 0 ? sz.sizeGeom.y : sz.sizeGeom.x;
            var scale = new Vector3(sz.wallWidth, sideLen, 1);
            baseTop[idx].transform.localScale = scale;
            
            var tex = new Vector4(1, (sideLen * 10) / 2, 0, 0);
            materialPropBlock.SetVector(_MainTex_ST, tex);
            baseTop[idx].GetComponent<MeshRenderer>().SetPropertyBlock(materialPropBlock);
        }

        /// <summary>
        /// Raised by half the base height so the face spans from 0 to baseHeight. Its length adds
        /// two wall widths to cover the corners: 0.9 + 0.12 = 1.02, tiled 7.14 times.
        /// </summary>
        private void UpdateSide(int idx)
        {
            var pos = sz.GetOutsideWallPos(idx);
            pos.y = sz.baseHeight / 2f;
            baseSide[idx].transform.localPosition = pos;

            var sideLen = ((idx % 2) != 0 ? sz.sizeGeom.y : sz.sizeGeom.x) + sz.wallWidth * 2;
            var scale = new Vector3(sideLen, sz.baseHeight, 1);
            baseSide[idx].transform.localScale = scale;

            var tex = new Vector4(sideLen * 7, .2f, 0, 0);
            materialPropBlock.SetVector(_MainTex_ST, tex);
            baseSide[idx].GetComponent<MeshRenderer>().SetPropertyBlock(materialPropBlock);
        }
    }
}
