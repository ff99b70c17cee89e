/*
 * Draggable list entry for interior shop items that exposes its view model, sprite, material and
 * new flag as bindable properties. Each setter ignores an equal value and otherwise raises
 * PropertyChanged so the bound UI refreshes. Init copies data from the typed options, marks the
 * item as seen and starts an asynchronous sprite load, and the loading sprite stays visible until
 * that load finishes.
 */
using System.ComponentModel;
using System.Diagnostics;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.Shared.Views.UI
{
	[Binding]
	public class InteriorDraggable : TypedDraggable, INotifyPropertyChanged
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] 
		private InteriorShopItemViewModel itemViewModel = new InteriorShopItemViewModel();
		[Binding]
		public InteriorShopItemViewModel ItemViewModel
		{
			get => itemViewModel; set {
				if (Equals(itemViewModel, value)) return;
				itemViewModel = value;
				OnPropertyChanged(nameof(ItemViewModel)); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] 
		private Sprite sprite;
		[Binding]
		public Sprite Sprite
		{
			get => sprite; set {
				if (Equals(sprite, value)) return;
				sprite = value;
				OnPropertyChanged(nameof(Sprite)); }
		}

	
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] 
		private Material material;
		[Binding]
		public Material Material
		{
			get => material; set {
				if (Equals(material, value)) return;
				material = value;
				OnPropertyChanged(nameof(Material)); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] 
		private bool isNew;
		[Binding]
		public bool IsNew
		{
			get => isNew; set {
				if (isNew == value) return;
				isNew = value;
				OnPropertyChanged(nameof(IsNew)); }
		}

	
		protected void Awake()
		{
			Sprite = Icons.General.LoadingFloor;
		}

		public override void Init(TypedDraggableOptions options)
		{
			// Any other option type logs an error and leaves every bound property unchanged.
			var result = options as TypedDraggableOptions<InteriorShopItem>;
			if (result == null)
			{
				UnityEngine.Debug.LogError($"{nameof(TypedDraggableOptions)} expected, but {options.GetType()} arrived");
			}
			else
			{
				ItemViewModel = result.Thing.PrepareViewModel();
				
				currentSpriteLoading = options.Sprite;
				IsNew = options.IsNew;
				options.OnItemSeen?.Invoke();
				LoadSprite();
				// The list wrapper assigns DisabledMaterial before calling Init, so disabled items
				// get it here, while enabled items clear the material.
				Material = options.Enabled ? null : DisabledMaterial;
			}
		}

		private System.Func<System.Threading.Tasks.Task<Sprite>> currentSpriteLoading;
		private async void LoadSprite()
		{
			Sprite = Icons.General.LoadingFloor;
			// Capturing the loader lets the check after the await drop the result when a later
			// Init has swapped in another loader, so a slow old load cannot overwrite the newer
			// sprite.
			var loading = currentSpriteLoading;
			var loadedSprite = await loading();
			if (currentSpriteLoading == loading)
			{
				Sprite = loadedSprite;
			}
		}

		public override void Disable(Material material)
		{
			Material = material;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		
		public virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
