/*
 * On click, dispatches a window request for the window type assigned in the editor, with options
 * flagged as coming soon.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Openers
{
	public class ComingSoonOpener : FeatureOpener
	{
		[SerializeField][EditorAssigned] protected WindowTypes type;

		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

		protected override void OnClick(BaseEventData arg)
		{
			WindowWithOptionsRequest.Dispatch(type, new FeatureLockedWindowOptions { IsComingSoon = true });
		}
	}
}
