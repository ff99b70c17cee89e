using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	/// <summary>
	/// Keeps the overhead icons under this canvas placed, scaled, hidden and ordered by camera
	/// distance.
	/// </summary>
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/UI/Overhead UI/Overhead UI Manager")]
	public class OverheadUIManager : MonoBehaviour
	{
		[SerializeField] protected ZoomSettings zoomSettings;

		/// <summary>
		/// Singleton instance.
		/// </summary>
		public static OverheadUIManager instance { get; private set; }

		private readonly List<IIconManage> _icons = new List<IIconManage>(128);
		/// <summary>
		/// Cached camera's properties.
		/// </summary>
		private Vector3   _cachedMainCameraPosition = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		private Quaternion _cachedMainCameraRotation = Quaternion.identity;
		/// <summary>
		/// Cached Canvas.
		/// </summary>
		private Canvas _canvas; 

		/// <summary>
		/// Main           - show all icons by default
		/// Not Main       - hide all icons by default
		/// </summary>
		private bool _defaultDisplayMode = true;
		
		/// <summary>
		/// Exclusions from default visibility.
		/// [MAIN]     - Exclusions from icons
		/// [NOT MAIN] - Exclusions from hiding
		/// </summary>
		private readonly List<int> _sortingLayerExceptions = new List<int>(8);
		/// <summary>
		/// Both flags are reset or consumed in LateUpdate; setting _forceUpdatePosition makes every
		/// icon recompute this frame.
		/// </summary>
		private bool _childrenListChanged, _forceUpdatePosition;
		
		// cached sorter
		private System.Comparison<IIconManage> _sorter;

		#region Optimization

		private Rect  _worldCameraRect;
		private Vector2Int _screenSize;

		#endregion
		
		#region Life Cycle

		private void Awake()
		{
			// Only one per scene: a later copy destroys itself and leaves instance unchanged.
			if (instance != null)
			{
				Debug.LogWarningFormat("Destroying duplicate '{0}' object - only one is allowed per scene!", gameObject.name);
            
				Destroy(gameObject);
				return;
			}

			_canvas   = GetComponent<Canvas>();
			instance                              = this;
		}

		private void OnDestroy()
		{
			if (_icons.Count > 0)
			{
				Debug.LogFormat("Some icons are still active! Count: {0}.", _icons.Count);
			}
			// A destroyed duplicate leaves the shared instance to the manager in use.
			if (instance == this)
			{
				instance = null;
			}
		}

		private void Update()
		{
			// refresh camera rect each time screen size has changed
			if (_screenSize.x == Screen.width && _screenSize.y == Screen.height) return;
			
			// Stores the new size so the rect is rebuilt only when the size changes.
			_screenSize.x = Screen.width;
			_screenSize.y = Screen.height;
				
			UpdateWorldCameraRect();
		}

		void UpdateWorldCameraRect()
		{
			var bl = canvasWorldCamera.ViewportToWorldPoint(Vector3.zero);
			var tr = canvasWorldCamera.ViewportToWorldPoint(Vector3.one);

			// width and height hold the top-right corner itself rather than a size, so whatever
			// reads this rect gets two corners.
			_worldCameraRect = new Rect()
			{
				x = bl.x, y = bl.y, width = tr.x, height = tr.y
			};
		}
		
		private void OnEnable()
		{
			// An infinite position never equals the camera's, so re-enabling forces a full update
			// on the next LateUpdate.
			_cachedMainCameraPosition = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		}

		private void OnTransformChildrenChanged()
		{
			_childrenListChanged = true;
		}

		/// <summary>
		/// Overlay canvases have no world camera, so the main camera is used for them.
		/// </summary>
		private Camera canvasWorldCamera => _canvas.renderMode == RenderMode.ScreenSpaceOverlay ? Camera.main : _canvas.worldCamera;

		private void LateUpdate()
		{
			if (instance == null) return;
		
			var cachedMainCamera = Camera.main;
			if (cachedMainCamera == null) return;

			var mainCameraTransform = cachedMainCamera.transform;
		
			if (mainCameraTransform.position != _cachedMainCameraPosition || mainCameraTransform.rotation != _cachedMainCameraRotation)
			{
				_cachedMainCameraPosition = mainCameraTransform.position;
				_cachedMainCameraRotation = mainCameraTransform.rotation;
				_forceUpdatePosition   = true;
			}

			if (_childrenListChanged) // we must update list of icons
			{
				// Fills the existing list in place, including inactive children.
				gameObject.GetComponentsInChildren(true, _icons);
				_forceUpdatePosition = true;
				_childrenListChanged = false;
			}

			if (_forceUpdatePosition)
			{
				UpdateWorldCameraRect();
			}
			
			// update all
			foreach (var icon in _icons)
			{
				// A sorting layer in the exceptions list takes the opposite of the default display
				// mode.
				var displayIcon = icon.IsVisible && CheckSortingLayerVisibility(icon.SortingLayer);

				// update position and scale
				if (displayIcon)
				{
					// Icons whose layer is an exception are told not to apply the default
					// behaviour; the call may return false to hide the icon.
					displayIcon = icon.UpdatePositionAndScale(cachedMainCamera, canvasWorldCamera, _forceUpdatePosition, !_sortingLayerExceptions.Contains(icon.SortingLayer), zoomSettings, _worldCameraRect);
				}
				
				// Hide icon (if inactive or behind the camera postiion depth)
				if (!displayIcon || icon.Transform.position.z <= 0f)
				{
					// Hidden icons are pushed to z = -1000000, which the sibling loop and later
					// frames treat as hidden.
					icon.Transform.position = new Vector3(0.0f, 0.0f, -1000000f);
				}
			}

			// sort the list according to distance to the Main Camera
			if (_icons.Count <= 1) return;
				// The comparer is bound to the first icon's Compare once and then reused for every
				// pair.
				if (_sorter == null) 
				_sorter = new System.Comparison<IIconManage>(_icons[0].Compare);
			
			// Insertion sort suits a list that is nearly sorted from the frame before.
			_icons.InsertionSort(_sorter);

			// set icons' sibling indices
			for (var i = 0; i < _icons.Count; i++)
			{
				var t = _icons[i].Transform;
				if (!t.gameObject.activeSelf || t.position.z <= 0f) continue;
				
				// Starts at i + 1, so index 0 stays with whatever sibling is not an icon.
				t.SetSiblingIndex(i + 1);
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Sets default display mode. Default value is showing all.
		/// Use true to show all icons and false to hide all by default.
		/// This value effects all icons close to the camera or SortingLayer exceptions.
		/// </summary>
		/// <param name="defaultToShowAll"></param>
		public void SetDefaultDisplayMode(bool defaultToShowAll)
		{
			_defaultDisplayMode = defaultToShowAll;
			_forceUpdatePosition = true;
		}
		
		/// <summary>
		/// Removes all SortingLayer exceptions. 
		/// </summary>
		public void ClearLayerExceptions()
		{
			_sortingLayerExceptions.Clear();
			_forceUpdatePosition = true;
		}
		
		/// <summary>
		/// Adds exception to the List. It means that for this sorting layer visibility will be overriden.
		/// </summary>
		/// <param name="sortingLayerID"></param>
		public void AddSortingLayerException(int sortingLayerID)
		{
			if (!_sortingLayerExceptions.Contains(sortingLayerID)) _sortingLayerExceptions.Add(sortingLayerID);
			_forceUpdatePosition = true;
		}

		/// <summary>
		/// Checks visibility for given layer. To do so it checks whether the SortingLayer exceptions contains given ID.
		/// If yes, it returns oposit of the _defaultDisplayMode value. Otherwise returns _defaultDisplayMode.
		/// </summary>
		/// <param name="sortingLayerID"></param>
		/// <returns></returns>
		private bool CheckSortingLayerVisibility(int sortingLayerID)
		{
			return _sortingLayerExceptions.Contains(sortingLayerID) ? !_defaultDisplayMode : _defaultDisplayMode;
		}

		#endregion
	}
	
	/// <summary>
	/// Non-generic base, so holders of different icon types can be stored and cleaned up together.
	/// </summary>
	public abstract class OverheadIconInstanceHolder
	{
		/// <summary>
		/// Destroy instance.
		/// </summary>
		public abstract void Cleanup();
		
		/// <summary> Instance of an GO with OverheadUIIcon component </summary>
		public OverheadUIIcon icon { get; protected set; }
		public bool persistent { get; protected set; }
	}

	public class OverheadIconInstanceHolder<IconViewT> : OverheadIconInstanceHolder where IconViewT : Component
	{
		[Header("Prefab settings")]
		[SerializeField] public IconViewT prefab;
        
		[Header("Keep to the Screen")]
		[SerializeField] protected bool KeepToScreen;
		[SerializeField, Tooltip("Pixels offset. X - Left, Y - Down, W - Right, H - Top")] protected Rect AdditionalOffset;
		[SerializeField] protected Sprite DirectionArrow;
		[SerializeField] protected Vector2 ArrowPivot;

		[Header("Sorting layer override")]
		[SerializeField] protected bool overrideSortingLayer;
		[SerializeField, UnityToolbag.SortingLayer] protected int sortingLayer;
        
		[Header("Scale-down in distance override")]
		[SerializeField] protected bool overrideScaleDownInDistance;
		[SerializeField] protected bool scaleDownInDistance;
        
		[SerializeField] protected bool overrideScaleDownInGlobalView;
		[SerializeField] protected bool scaleDownInGlobalView;
		
		/// <summary> Instance of an GameObject (with appropriate component) </summary>
		public  IconViewT instance { get; private set; }
		
		/// <summary>
		/// Lets a holder be passed wherever the icon component itself is expected; this gives null
		/// before Instantiate.
		/// </summary>
		public static implicit operator IconViewT(OverheadIconInstanceHolder<IconViewT> holder)
		{
			return holder.instance;
		}

		public OverheadIconInstanceHolder() { }
        
		public OverheadIconInstanceHolder(IconViewT prefab, MonoBehaviour owner = null, bool persistent = false)
		{
			this.prefab = prefab;

			instance = default(IconViewT);
			icon = null;
			
			this.persistent = persistent;
			
			// The constructor passes persistent through explicitly, because Instantiate defaults
			// it to true.
			Instantiate(owner, persistent);
		}

		public void Instantiate(MonoBehaviour owner, bool persistent = true)
		{
			// Does nothing with no prefab or when an instance already exists, so calling it again
			// is harmless.
			if (prefab == null || instance != null) return;

			instance = Object.Instantiate(prefab);
			// The prefab must carry an OverheadUIIcon, or the next lines throw.
			icon = instance.GetComponent<OverheadUIIcon>();

			if (overrideSortingLayer)
			{
				icon.sortingLayer = sortingLayer;
			}
			if (overrideScaleDownInDistance)
			{
				icon.scaleDownInDistance = scaleDownInDistance;
			}
			if (overrideScaleDownInGlobalView)
			{
				icon.scaleDownInGlobalView = scaleDownInGlobalView;
			}

			if (KeepToScreen)
			{
				icon.KeepToScreen      = KeepToScreen;
				icon.AdditionalOffset = AdditionalOffset;
			}

			if (DirectionArrow != null)
			{
				var go = new GameObject("DirectionArrow", typeof(RectTransform));
				go.AddComponent<Image>().sprite = DirectionArrow;
				var arrow = go.GetComponent<RectTransform>();
				arrow.pivot = ArrowPivot;
				arrow.SetParent(icon.transform, false);
				// Sibling index 0 draws the arrow under the icon's other children.
				arrow.SetSiblingIndex(0);

				icon.DirectionArrow = arrow;
                
				icon.AllowDirectionArrow = true;
			}

			if (owner)
			{
				icon.Owner = owner;
			}

			// Starts inactive; something else has to show it.
			icon.gameObject.SetActive(false);

			this.persistent = persistent;
		}
		
		public override void Cleanup()
		{
			if (instance != null)
			{
				Object.Destroy(instance.gameObject);
				instance = default(IconViewT);
			}
			icon = null;
			persistent = false;
		}
	}

	[System.Serializable]
	public class OverheadIconInstanceHolderTransform : OverheadIconInstanceHolder<Transform>
	{
		public OverheadIconInstanceHolderTransform() { }
        
		public OverheadIconInstanceHolderTransform(Transform prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent) { }
	}

	[System.Serializable]
	public class ZoomSettings
	{
		public float threshold;
		public float thresholdGap;
		public float minScale = .1f;
	}
}
