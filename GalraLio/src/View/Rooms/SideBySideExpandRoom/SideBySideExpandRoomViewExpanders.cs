/*
 * Manages two expansion strips outside the room's walls, one past the high-y wall and one past the
 * high-x wall. Show turns on the strips the caller allows and sets their texture tiling. When the
 * main camera has a CameraController, Show also sets its expand flag and moves the camera to a
 * point derived from the room size. Hide turns both strips off and clears that flag. Update places
 * the strips from the shared sizes geometry after a resize finishes.
 */
using System;
using UnityEngine;
using View.CameraHelpers;
using Random = UnityEngine.Random;

namespace View.Rooms.SideBySideExpandRoom
{
    public class SideBySideExpandRoomViewExpanders
    {
        private GameObject expanderX;
        private GameObject expanderY;
        private RoomConductor roomConductor;
        public SideBySideExpandRoomViewSizes sz;
        private MaterialPropertyBlock materialPropBlock;
        private int _MainTex_ST;

        public SideBySideExpandRoomViewExpanders()
        {
        }

        public void Init(Transform parent, RoomConductor roomConductor, SideBySideExpandRoomViewSizes _buildingSz)
        {
            this.roomConductor = roomConductor;

            materialPropBlock = new MaterialPropertyBlock();
            _MainTex_ST = Shader.PropertyToID("_MainTex_ST");

            this.sz = _buildingSz;
            
            this.expanderX = parent.Find("ExpanderX").gameObject;
            this.expanderY = parent.Find("ExpanderY").gameObject;
        }

        /// <summary>
        /// Each strip is two cells deep, just outside the outer wall edge and 0.01 above the floor.
        /// For example, sizeGeom 0.9 by 0.9, wallWidth 0.06 and cellSize 0.1 give an outer edge at
        /// 1.02 and a depth of 0.2, so expanderY is centred at x 0.51, z 1.12.
        /// </summary>
        public void Update()
        {
            var offsitePos = new Vector2(sz.sizeGeom.x + sz.wallWidth * 2, sz.sizeGeom.y + sz.wallWidth * 2);
            var halfSize = (Vector3)(sz.sizeGeom / 2.0f);

            // Update expander Y
            if(this.expanderY != null)
            {
                var scale = new Vector2(sz.sizeGeom.x, sz.cellSize * 2);
                var scale_ = new Vector3(scale.x, scale.y, 1);
                var pos = new Vector3(halfSize.x + sz.wallWidth, 0.01f, offsitePos.y + scale.y / 2); ;
                this.expanderY.transform.localScale = scale_;
                this.expanderY.transform.localPosition = pos;
            }

            // Update expander X
            if(this.expanderX != null)
            {
                var scale = new Vector2(sz.sizeGeom.y, sz.cellSize * 2);
                var scale_ = new Vector3(scale.x, scale.y, 1);
                var pos = new Vector3(offsitePos.x + scale.y / 2, 0.01f, halfSize.y + sz.wallWidth);
                this.expanderX.transform.localScale = scale_;
                this.expanderX.transform.localPosition = pos;
            }
        }

        /// <summary>
        /// True if either strip is active. CheckForExpandStart uses this to avoid showing the
        /// strips twice.
        /// </summary>
        public bool IsVisible()
        {
            return expanderX.activeSelf || expanderY.activeSelf;
        }

        public void Show(bool canExpandX, bool canExpandY, float sizeX, float sizeY) {
            expanderX.SetActive(canExpandX);
            expanderY.SetActive(canExpandY);
            UpdateTiling(sizeX, sizeY);
            
            var cameraController = Camera.main.GetComponent<CameraController>();
            if (cameraController != null)
            {
                cameraController.states.expand = true;
                // A logic-space point derived from the room size is converted to room-local space.
                // It is then offset by the room's world position and a fixed vector before the
                // camera moves there.
                var expandLocalToRoomPos = roomConductor.coordsMapper.ConvertPositionFromLogic(new Vector3(sizeX - 5f, 0, sizeY - 5f));
                var screenPos = roomConductor.roomObject.transform.position + expandLocalToRoomPos + new Vector3(0.59f, 0, -0.33f);

                cameraController.AutoMoveTo(screenPos.x, screenPos.z, null);
                cameraController.AutoRotateTo(0);
            }
        }

        /// <summary>
        /// One texture repeat for every four cells along each strip's length, so 9 cells gives
        /// 2.25. expanderY follows sizeX and expanderX follows sizeY, matching their lengths.
        /// </summary>
        public void UpdateTiling(float sizeX, float sizeY)
        {
            var tex = new Vector4(sizeX / 4.0f, 1, 0, 0);
            materialPropBlock.SetVector(_MainTex_ST, tex);
            expanderY.GetComponent<MeshRenderer>().SetPropertyBlock(materialPropBlock);

            tex = new Vector4(sizeY / 4.0f, 1, 0, 0);
            materialPropBlock.SetVector(_MainTex_ST, tex);
            expanderX.GetComponent<MeshRenderer>().SetPropertyBlock(materialPropBlock);
        }

        public void Hide()
        {
            expanderX.SetActive(false);
            expanderY.SetActive(false);
            
            var cameraController = Camera.main.GetComponent<CameraController>();
            if (cameraController != null)
            {
                cameraController.states.expand = false;
            }
        }
    }
}
