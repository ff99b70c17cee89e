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

		private static int nextBlockStart;
		[System.NonSerialized] private int blockStart = -1;
		[System.NonSerialized] private int blockLength;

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
				// Each object gets its own block of consecutive orders, taken after the blocks
				// already handed out, so blocks never overlap and stay small. For example, a block
				// starting at 15 with 3 renderers gives 15, 16, 17.
				if (blockStart < 0 || blockLength < orderedRenderers.Length)
				{
					blockStart = nextBlockStart;
					blockLength = orderedRenderers.Length;
					nextBlockStart += blockLength;
				}
				for (int i = 0; i <orderedRenderers.Length; ++i)
				{
					Renderer rend = orderedRenderers[i];
					rend.sortingLayerID = sortinglLayer;
					// Renderers later in the array draw on top of earlier ones.
					rend.sortingOrder = blockStart + i;
				}	
			}
		}
	}
}
