/*
 * Opens the storage window from the HUD and shows the stored item count over capacity plus a fill
 * slider. The display refreshes on every StorageUpdatedSignal after Start and also whenever the
 * element is shown.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Core.Strange.Signals;
	using GalraLio.MyGym.Logic.Storables;
	using GalraLio.MyGym.View.UI.WindowTypes;
	using UnityEngine;
	using UnityEngine.UI;

	using WindowType = GalraLio.MyGym.View.UI.WindowType;

	public class StorageHudButton : HudWindowOpener
	{
		[SerializeField, EditorAssigned]
		protected Text count;

		[SerializeField, EditorAssigned]
		protected Slider slider;

		#region Injections

		[Inject]
		public StorageUpdatedSignal StorageUpdatedSignal { get; set; }

		[Inject]
		public IStorage Storage { get; set; }

		#endregion Injections

		#region Overrides

		public override WindowType Type
		{
			get { return new WindowTypes.Storage(); }
		}

		protected override void Start()
		{
			base.Start();
			StorageUpdatedSignal.AddListener(OnStorageUpdated);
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
			// With 12 stored of 40 capacity the label reads "12/40"; the slider takes
			// CapacityRatio as given.
			count.text = string.Format("{0}/{1}", Storage.CountTotal, Storage.Capacity);
			slider.value = Storage.CapacityRatio;
		}

		#endregion Methods
	}
}
