/*
 * Clickable overhead icon. In Awake it caches its Button and copies the sprite of the first Image
 * found on itself or its children, replacing any inspector value. The onClick setter swaps the
 * button's listeners, and the nested Holder binds this icon type to OverheadIconInstanceHolder.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD
{
	public class GenericOverheadIcon : MonoBehaviour
	{
		#region Fields
		public Sprite sprite;

		protected Button button;
		#endregion
		
		[Serializable]
		public class Holder : OverheadIconInstanceHolder<GenericOverheadIcon>
		{
			#region Constructor
			public Holder()
			{
			}

			public Holder(GenericOverheadIcon prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent)
			{
			}
			#endregion
		}
		#region Properties
		[UsedImplicitly]
		public Action onClick
		{
			set
			{
				// Clearing first keeps exactly one click action, so assigning onClick again
				// replaces the old handler instead of adding to it.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(value.Invoke);
			}
		}
		#endregion
		
		#region Unity
		protected void Awake()
		{
			button = GetComponent<Button>();
			sprite = GetComponentInChildren<Image>().sprite;
		}
		#endregion
	}
}
