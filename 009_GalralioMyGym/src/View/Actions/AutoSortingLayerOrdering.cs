using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
	using UnityToolbag;
	
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	[AddComponentMenu("Kingdom/View/Auto Sorting Layer Ordering")]
	public class AutoSortingLayerOrdering : MonoBehaviour
	{
		[SortingLayer]
		public int sortinglLayer;
		public Renderer[] orderedRenderers;

		void OnEnable()
		{
			SetOrdering();
		}

		void LateUpdate()
		{
			SetOrdering();
		}

		void SetOrdering()
		{
			if (null != orderedRenderers && orderedRenderers.Length > 0)
			{
				// Instance IDs can be negative, so Abs keeps the base non-negative. For example,
				// with ID 5 and 3 renderers the orders are 15, 16, 17, which keeps this object's
				// block apart from the next ID's block. sortingOrder is a 16-bit value, so a large
				// ID times the count can go past its range.
				int me = Mathf.Abs(gameObject.GetInstanceID());
				for (int i = 0; i <orderedRenderers.Length; ++i)
				{
					Renderer rend = orderedRenderers[i];
					rend.sortingLayerID = sortinglLayer;
					// Renderers later in the array draw on top of earlier ones.
					rend.sortingOrder = me * orderedRenderers.Length + i;
				}	
			}
		}
	}
}
