/*
 * Drives the visuals of a rectangular room that can grow: floor, roof, walls, corner posts, wall
 * base and two expansion strips. Awake builds one SideBySideExpandRoomViewSizes and hands it to
 * every helper. SetNewSize routes size changes through that object, which calls OnUpdateSizes for
 * each intermediate size and OnUpdateSizesComplete at the end, whether or not the change is
 * animated. Those callbacks move the floor and roof here and make the helpers rebuild from the
 * shared geometry. Each frame while playing, walls and corners are shown or hidden based on where
 * the main camera is.
 */
using APIExtensions;
using UnityEngine;
using View.CameraHelpers;

namespace View.Rooms.SideBySideExpandRoom
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Rooms/Side-By-Side Expand Room/Side-By-Side Expand Room View")]
    public class SideBySideExpandRoomView : RoomView
    {
        [Header("Sizes")]
        public SideBySideExpandRoomViewSizes sizes;

        [HideInInspector]
        public Data.Room.RoomCoordinates cachedSize;
        [HideInInspector]
        public Data.Room.RoomCoordinates cachedMaxSize;
        [HideInInspector]
        public float cachedCellSize;

        private ClubViewWalls walls;

        private SideBySideExpandRoomViewCorners corners;

        private SideBySideExpandRoomViewBase wallBase;

        private SideBySideExpandRoomViewExpanders expanders;

        private TiledSpriteRenderer floor;

        private TiledSpriteRenderer roof;

        private Transform floorCollider_;

        private Transform floorShadow;

        [HideInInspector]
        public Transform expandSign;

        public static readonly Data.Room.RoomCoordinates defaultRoomSize = new Data.Room.RoomCoordinates(9, 9);
        public float sizeAnimationTime = 1f;
        /// <summary>
        /// Re-runs Init when the cached collider is null. Still returns null if there is no Floor
        /// child, or that child has no _Collider child.
        /// </summary>
        public GameObject floorCollider {
            get {
                if(floorCollider_ == null) {
                    Init();
                }

                return floorCollider_ != null ? floorCollider_.gameObject : null;
            }
        }

        /// <summary>
        /// The order matters. The sizes object and its callbacks must exist before Init, because
        /// Init passes that object to the walls, corners, base and expanders, and they read it on
        /// every update.
        /// </summary>
        protected void Awake() {
            this.sizes = new SideBySideExpandRoomViewSizes(gameObject, this.roomConductor, sizeAnimationTime);
            this.sizes.animationUpdateCallback += this.OnUpdateSizes;
            this.sizes.animationCompleteCallback += this.OnUpdateSizesComplete;
            this.expandSign = this.transform.FindDeepChild("ExpandSign");
            base.Awake();
            this.Init();
        }

        /// <summary>
        /// Init runs again in case children changed since Awake. It refreshes references but does
        /// not rebuild helpers that already exist. Hiding the expanders here also clears the
        /// camera's expand flag.
        /// </summary>
        protected void Start() {
            base.Start();
            this.Init();
            expanders.Hide();
        }

        protected void OnDestroy() {
            base.OnDestroy();
            if(this.sizes != null) {
                this.sizes.animationUpdateCallback -= this.OnUpdateSizes;
                this.sizes.animationCompleteCallback -= this.OnUpdateSizesComplete;
            }
        }

        protected void Update() {
            if(Application.isPlaying) {
                this.UpdateVisibility();
            }
        }

        /// <summary>
        /// After the base class runs, the new cell size goes to the sizes object, which lays things
        /// out again only when the cell count differs.
        /// </summary>
        public override void SetNewSize(int expandLevel, Data.Room.RoomCoordinates newSize, bool[] unlockedBlocks, bool animate) {
            base.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);

            this.UpdateAllObjects(newSize, animate);
        }

        public override void SetWallsSprite(Sprite sprite) {
            if(sprite != null) this.walls.SetSprite(sprite);
        }

        public override void SetFloorSprite(Sprite sprite) {
            if(sprite != null) {
                this.floor.sprite = sprite;
                this.floor.UpdateAll();
            }
        }

        /// <summary>
        /// Shows the strips only if neither is already active, and returns true in that case. A
        /// call made while they are visible returns false and changes nothing.
        /// </summary>
        public override bool CheckForExpandStart(bool canExpandX, bool canExpandY, int blockIndex) {
            if(!expanders.IsVisible()) {
                expanders.Show(canExpandX, canExpandY, roomConductor.roomSize.x, roomConductor.roomSize.y);
                return true;
            }

            return false;
        }

        public override void ExpandEnded() {
            this.expanders.Hide();
        }

        public override void UpdateExpand() {
            this.expanders.UpdateTiling(roomConductor.roomSize.x, roomConductor.roomSize.y);
        }

        public override void SetActiveState(bool state) {
            base.SetActiveState(state);

            if(roof != null) {
                roof.gameObject.SetActive(!state);
            }

            this.walls.ShowOut(!state);
        }

        /// <summary>
        /// Walls report one flag per side from the camera position. Without activation, walls or a
        /// main camera, all four sides count as visible. Corners then combine the flags of their
        /// two neighbouring sides.
        /// </summary>
        private void UpdateVisibility() {
            bool[] visibility;
            if(this.isActivated && this.walls != null && Camera.main != null) {
                visibility = this.walls.GetVisibility(Camera.main.transform.position);
            } else {
                visibility = new[] { true, true, true, true };
            }

            if(this.walls != null) this.walls.UpdateVisibility(visibility);
            if(this.corners != null) this.corners.UpdateVisibility(visibility);
        }

        /// <summary>
        /// Returns true when any cached reference changed or a helper was created. Child lookups
        /// repeat on every call, but each of the four helpers is built only once and keeps the
        /// sizes object it got then.
        /// </summary>
        private bool Init() {
            var changed = false;
            var _floor = this.transform.GetComponentInChild<TiledSpriteRenderer>("Floor");
            if(!ReferenceEquals(this.floor, _floor)) {
                this.floor = _floor;
                changed = true;
            }

            if(this.floor != null) {
                var foundCollider = this.floor.transform.Find("_Collider");
                if(!ReferenceEquals(foundCollider, this.floorCollider_)) {
                    this.floorCollider_ = foundCollider;
                    changed = true;
                }

                var _floorShadow = this.floor.transform.Find("Shadow");
                if(!ReferenceEquals(_floorShadow, this.floorShadow)) {
                    this.floorShadow = _floorShadow;
                    changed = true;
                }
            }

            var _roof = this.transform.GetComponentInChild<TiledSpriteRenderer>("Roof");
            if(!ReferenceEquals(this.roof, _roof)) {
                this.roof = _roof;
                changed = true;
            }

            if(this.walls == null) {
                this.walls = new ClubViewWalls();
                this.walls.Init(this.transform.Find("Walls"), sizes);
                changed = true;
            }

            if(this.corners == null) {
                this.corners = new SideBySideExpandRoomViewCorners();
                this.corners.Init(this.transform.Find("Corners"), sizes);
                changed = true;
            }

            if(this.wallBase == null) {
                this.wallBase = new SideBySideExpandRoomViewBase();
                this.wallBase.Init(this.transform.Find("Base"), sizes);
                changed = true;
            }

            if(this.expanders == null) {
                this.expanders = new SideBySideExpandRoomViewExpanders();
                this.expanders.Init(this.transform.Find("Expand"), this.roomConductor, sizes);
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Without a conductor, the size is also used as the max size, and the cell size is 0.1.
        /// </summary>
        private void UpdateAllObjects(Data.Room.RoomCoordinates size, bool animate = false) {
            if(this.sizes != null) {
                if(roomConductor != null) {
                    this.sizes.Update(roomConductor.roomSetupDataInfo.maxSizeInCells, size, animate, roomConductor.coordsMapper.cellSize);
                } else {
                    this.sizes.Update(size, size, animate, .1f);
                }
            }
        }

        /// <summary>
        /// Runs for each tween step and once for an instant change. UpdateFloorSize comes before
        /// floor.UpdateAll so the refresh sees the new floor size. Expanders stay hidden while
        /// resizing.
        /// </summary>
        private void OnUpdateSizes() {
            this.UpdateFloorSize();
            this.expanders.Hide();
            this.corners.Update();
            this.wallBase.Update();
            this.floor.UpdateAll();
            this.walls.Update();
        }

        /// <summary>
        /// Moves the strips to fit the final size and then hides them through ExpandEnded, so they
        /// stay hidden until the next CheckForExpandStart.
        /// </summary>
        private void OnUpdateSizesComplete() {
            this.expanders.Update();
            this.ExpandEnded();
        }

        /// <summary>
        /// Centres floor and roof inside the walls. For example, 9 by 9 cells at 0.1 gives sizeGeom
        /// (0.9, 0.9) and a half of 0.45. With wallWidth 0.06, the floor sits at (0.51, 0, 0.51),
        /// the collider and shadow scale to (0.9, 0.9, 1), and the roof takes the same x and z at
        /// wallHeight 0.6.
        /// </summary>
        private void UpdateFloorSize() {
            var sizeGeom = this.sizes.sizeGeom;
            var sizeHalf = sizeGeom * 0.5f;

            var cellSize = sizes.cellSize;
            var floorScale = Vector3.one;
            var floorPos = new Vector3(sizeHalf.x + this.sizes.wallWidth, 0, sizeHalf.y + this.sizes.wallWidth);

            this.floor.transform.localScale = floorScale;
            this.floor.transform.localPosition = floorPos;
            this.floor.size = sizeGeom;
            this.floorCollider_.localScale = new Vector3(this.floor.size.x, this.floor.size.y, 1.0f);
            this.floorShadow.localScale = this.floorCollider_.localScale;

            floorPos.y = this.sizes.wallHeight;
            this.roof.transform.localScale = floorScale;
            this.roof.transform.localPosition = floorPos;
            this.roof.size = sizeGeom;
        }
    }
}
