/*
 * Opens the storage window and shows storage fill as text and slider value. Both are read from the
 * player profile whenever the storage signal fires and again each time the button is shown.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	public class StorageHudButton : HudWindowOpener
	{
		[SerializeField, EditorAssigned]
		protected Text count;

		[SerializeField, EditorAssigned]
		protected Slider slider;

		[Inject]
		public StorageUpdatedSignal StorageUpdatedSignal { get; set; }

		[Inject]
		public IPlayerProfileManager ProfileManager { get; set; }

		public override WindowTypes Type
		{
			get { return WindowTypes.Storage; }
		}

		protected override void Start()
		{
			base.Start();
			StorageUpdatedSignal.AddListener(OnStorageUpdated);
		}

		/// <summary>
		/// Hiding does nothing; showing refreshes the values in case storage changed while hidden.
		/// </summary>
		protected override void OnElementShown(bool value)
		{
			if (value)
			{
				OnStorageUpdated(); //updating when button appeared
			}
		}

		private void OnStorageUpdated()
		{
			count.text = ProfileManager.storage.capacityRatioStr;
			slider.value = ProfileManager.storage.capacityRatio; //set not only if active
		}
	}
}
