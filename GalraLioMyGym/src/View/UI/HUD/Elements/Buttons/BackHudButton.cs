/*
 * A HUD back button that, after the base click handling, dispatches the injected BackButtonClicked
 * signal. It may be enabled outside main mode, or in main mode while the HUD is editing.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Core.Strange.Signals;
	using GalraLio.MyGym.Logic.Core;
	using UnityEngine;
	using UnityEngine.UI;

	public class BackHudButton : HudButton
	{
		[SerializeField, EditorAssigned]
		protected Image usualImage;

		[SerializeField, EditorAssigned]
		protected Image homeImage;

		#region Injections

		[Inject]
		public BackButtonClicked BackButtonClicked { get; set; }

		[Inject]
		public Game Game { get; set; }

		#endregion Injections

		public bool IsInteractable
		{
			get { return this.GetComponent<Button>().IsInteractable() ; }
			set { this.GetComponent<Button>().interactable = value; }
		}

		#region Overrides

		protected override bool CanBeEnabled
		{
			// In main mode this is true only while the HUD mode is Editing.
			get { return !Game.IsInMainMode || Hud.Mode == HUDMode.Editing; }
		}

		protected override void OnClick()
		{
			base.OnClick();
			BackButtonClicked.Dispatch();
		}

		protected override void Start()
		{
			base.Start();

			// Outside main mode the icon switches to the home image; in main mode the images keep
			// their prefab state.
			if (!Game.IsInMainMode)
			{
				homeImage.gameObject.SetActive(true);
				usualImage.gameObject.SetActive(false);
			}
		}

		#endregion Overrides
	}
}
