/*
 * Shows the stored count over capacity and a fill slider from the injected storage, with no click
 * handling. It refreshes only when the element is shown, not on storage signals.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Logic.Storables;
	using UnityEngine;
	using UnityEngine.UI;

	public class FakeStorageHudButton : HudElement
	{
		#region Injections

		[Inject]
		public IStorage Storage { get; set; }

		[SerializeField, EditorAssigned]
		protected Text count;

		[SerializeField, EditorAssigned]
		protected Slider slider;

		#endregion Injections

		#region Overrides

		protected override bool CanBeEnabled
		{
			get { return true; }
		}

		protected override void Awake()
		{
			base.Awake();
			// Set right after base Awake so the element begins suspended.
			IsSuspended = true;
		}

		protected override void OnElementShown(bool value)
		{
			if (value)
			{
				OnStorageUpdated();
			}
		}

		#endregion Overrides

		#region Methods

		private void OnStorageUpdated()
		{
			count.text = string.Format("{0}/{1}", Storage.CountTotal, Storage.Capacity);
			slider.value = Storage.CapacityRatio;
		}

		#endregion Methods
	}
}
