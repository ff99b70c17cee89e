/*
 * A juice recipe entry that exposes its icon image and attention marker, plus the drag handler
 * found on the same icon element.
 */
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Juice;
using UnityEngine;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine.UI;
using JetBrains.Annotations;

namespace GalraLio.MyGym.View.UI
{
	[RequireComponent(typeof(UIGenericView))]
	[DisallowMultipleComponent]
	public class JuiceRecipeItemView : UIGenericMonoBehaviour 
	{
		public JuiceDragHandler dragHandler;
		/// <summary>
		/// Fetched in Awake, so icon and imgObj cannot be used before Awake has run.
		/// </summary>
		Image image;

		public Sprite icon
		{
			set { image.sprite = value; }
		}

		public bool attention
		{
			set { genericView.SetActive("attention", value); }
		}

		public GameObject imgObj
		{
			get { return image.gameObject; }
		}

		[UsedImplicitly]
		void Awake()
		{
			image = genericView.GetComponent<Image>("icon");
			dragHandler = genericView.GetComponent<JuiceDragHandler>("icon");

		}
	}
}
