/*
 * Owns one scene instance spawned from a prefab, together with its OverheadUIIcon, and applies
 * optional sorting-layer and scale-down overrides from serialized settings. Instantiate spawns
 * only when a prefab is set and no instance exists, and it leaves the object inactive. Cleanup
 * destroys the instance so that Instantiate can spawn again. The implicit conversion yields the
 * instance, which is null before spawning.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	public class OverheadIconInstanceHolder<IconViewT> where IconViewT : Component
	{
		public IconViewT instance { get; private set; }

		public OverheadUIIcon icon { get; private set; }

		public bool persistent { get; private set; }

		[SerializeField]
		[Header("Prefab settings")]
		public IconViewT prefab;

		[SerializeField]
		[Header("Sorting layer override")]
		protected bool overrideSortingLayer;
		[SerializeField, UnityToolbag.SortingLayer]
		protected int sortingLayer;

		[SerializeField]
		[Header("Scale-down in distance override")]
		protected bool overrideScaleDownInDistance;
		[SerializeField]
		protected bool scaleDownInDistance;

		public static implicit operator IconViewT(OverheadIconInstanceHolder<IconViewT> holder)
		{
			return holder.instance;
		}

		public OverheadIconInstanceHolder()
		{
		}
		/// <summary>
		/// persistent is stored here and then set again by Instantiate. If prefab is null, only
		/// this assignment remains.
		/// </summary>
		public OverheadIconInstanceHolder(IconViewT prefab, MonoBehaviour owner = null, bool persistent = false)
		{
			this.prefab = prefab;
			this.instance = default(IconViewT);
			this.icon = null;
			this.persistent = persistent;
			this.Instantiate(owner, persistent);
		}

		public void Instantiate(MonoBehaviour owner, bool persistent = true)
		{
			if (prefab != null && instance == null)
			{
				instance = UnityEngine.Object.Instantiate(prefab);
				// The prefab must carry an OverheadUIIcon, because the lines below use icon
				// without a null check.
				icon = instance.GetComponent<OverheadUIIcon>();
				if (overrideSortingLayer)
					icon.sortingLayer = sortingLayer;
				if (overrideScaleDownInDistance)
					icon.scaleDownInDistance = scaleDownInDistance;
				if (owner != null)
					icon.Owner = owner;
				// The object is spawned hidden, and callers activate the icon themselves.
				icon.gameObject.SetActive(false);
				this.persistent = persistent;
			}
		}

		public void Cleanup()
		{
			if (instance != null)
			{
				UnityEngine.Object.Destroy(instance.gameObject);
				instance = default(IconViewT);
			}
			icon = null;
			persistent = false;
		}
	}
}
