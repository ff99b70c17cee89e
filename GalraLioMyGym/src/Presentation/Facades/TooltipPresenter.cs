/*
 * Shows a tooltip with a title and a description next to a target RectTransform. In Awake it hooks
 * the buy-with-resources cost list, so a hint request for a resource shows that resource's
 * Storable name and description, and a hide request closes the tooltip.
 */
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
	[AddComponentMenu("Kingdom/Presentation/Facades/Tooltip Presenter")]
	[DisallowMultipleComponent]
	public class TooltipPresenter : BasePresenter
	{

		TooltipView view { get => gui.tooltip; }

		protected override void Awake()
		{
			base.Awake();

			// Only this cost list is hooked, and any other list needs its own SubscribeScrollView
			// call.
			SubscribeScrollView(gui.buyWithResources.costView);
		}

		void SubscribeScrollView(CostViewSubList costView)
		{
			costView.onShowHintRequest  += ShowTooltipForResourceNear;
			costView.onHideTooltipRequest += Hide;
		}

		public void Hide()
		{
			view.Hide();
		}

		public void Show(string title, string desc, RectTransform target)
		{
			view.title = title;
			view.description = desc;
			view.Show(target);
		}

		public void ShowTooltipForResourceNear(StorableType resourceType, RectTransform target)
		{
			view.title = Storable.Name(resourceType);
			view.description = Storable.Description(resourceType);
			view.Show(target);
		}
	}

}
