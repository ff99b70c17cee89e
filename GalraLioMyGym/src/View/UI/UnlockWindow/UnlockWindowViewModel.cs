/*
 * Drives the unlock window's bound properties from GymUnlockViewData and formats unlock costs.
 * SetData stores the click callback, then the data, then derives the price view model, texts,
 * flags and background image. The price formatters compare each required resource or currency with
 * the injected storage or wallet and colour the have/need totals. Waiting mode applies when the
 * data's show type is Timer, and then the price is empty and the time left counts toward the
 * skippable end time.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;
using View.Actions;

namespace GalraLio.MyGym.View.UI.UnlockWindow
{
	[Binding]
	public class UnlockWindowViewModel : WindowViewModel
	{
		/// <summary>
		/// Colour set handed to both total formatters built in SetData.
		/// </summary>
		[SerializeField] private ColorTriad colors;

		[Inject] public ILogicPlayerProfile LogicPlayerProfile { get; set; }
		[Inject] public IWallet Wallet { get; set; }
		/// <summary>
		/// Storage and Wallet are handed to the cost formatters in SetData; UnlockImageProvider
		/// supplies the background and may be null.
		/// </summary>
		[Inject] public IStorage Storage { get; set; }
		[Inject] public IDateTime DateTime { get; set; }
		[Inject] public IUnlockImageProvider UnlockImageProvider { get; set; }
		
		[Binding]
		public ItemPriceViewModel PriceOfUnlock
		{
			get => _priceOfUnlock;
			set
			{
				if (Equals(_priceOfUnlock, value))
					return;
				_priceOfUnlock = value;
				OnPropertyChanged(nameof(PriceOfUnlock));
			}
		}

		/// <summary>
		/// Null data counts as not waiting, because the lifted comparison with null yields false.
		/// </summary>
		[Binding]
		public bool IsInWaitingMode => Data?.ShowType == GymUnlockViewData.GymUnlockViewDataType.Timer;

		/// <summary>
		/// Measured against the current UTC time; zero outside waiting mode and negative once the
		/// end time has passed.
		/// </summary>
		private TimeSpan TimeSpanLeft =>
			IsInWaitingMode ? Data.Skippable.EndTime - System.DateTime.UtcNow : TimeSpan.Zero;

		/// <summary>
		/// Recomputed on every read, but this class raises TimeLeft only when Data changes.
		/// </summary>
		[Binding]
		public string TimeLeft => PrintHelper.GetTimeString(TimeSpanLeft);
		[Binding]
		public string Title
		{
			get => _title;
			set
			{
				// Ordinal comparison means only an exact text change notifies the view;
				// MessageText and PriceText follow the same rule.
				if (string.Equals(_title, value, StringComparison.Ordinal))
					return;
				_title = value;
				OnPropertyChanged(nameof(Title));
			}
		}

		[Binding]
		public string MessageText
		{
			get => _messageText;
			set
			{
				if (string.Equals(_messageText, value, StringComparison.Ordinal))
					return;
				_messageText = value;
				OnPropertyChanged(nameof(MessageText));
			}
		}

		[Binding]
		public string PriceText
		{
			get => _priceText;
			set
			{
				if (string.Equals(_priceText, value, StringComparison.Ordinal))
					return;
				_priceText = value;
				OnPropertyChanged(nameof(PriceText));
			}
		}
		[Binding]
		public bool PriceTextActive
		{
			get => _priceTextActive;
			set
			{
				if (_priceTextActive == value)
					return;
				_priceTextActive = value;
				OnPropertyChanged(nameof(PriceTextActive));
			}
		}
		[Binding]
		public bool ButtonBucksIconActive
		{
			get => _buttonBucksIconActive;
			set
			{
				if (_buttonBucksIconActive == value)
					return;
				_buttonBucksIconActive = value;
				OnPropertyChanged(nameof(ButtonBucksIconActive));
			}
		}
		[Binding]
		public bool UnlockTextActive
		{
			get => _unlockTextActive;
			set
			{
				if (_unlockTextActive == value)
					return;
				_unlockTextActive = value;
				OnPropertyChanged(nameof(UnlockTextActive));
			}
		}
		[Binding]
		public Sprite BackSprite => BackSpriteLoader?.Sprite;
		
		private LazyImageContainer BackSpriteLoader
		{
			get => _backSpriteLoader;
			set
			{
				if (Equals(_backSpriteLoader, value))
					return;
				_backSpriteLoader = value;
				// BackSprite is derived from the loader, so its change is announced together with
				// the loader's.
				OnPropertyChanged(nameof(BackSprite));
				OnPropertyChanged(nameof(BackSpriteLoader));
			}
		}

		private GymUnlockViewData Data
		{
			get => _data;
			set
			{
				if (Equals(_data, value))
					return;
				_data = value;
				// Each property derived from Data is re-announced so bindings re-read waiting mode
				// and time left.
				OnPropertyChanged(nameof(IsInWaitingMode));
				OnPropertyChanged(nameof(TimeSpanLeft));
				OnPropertyChanged(nameof(TimeLeft));
				OnPropertyChanged(nameof(Data));
			}
		}

		private Func<RoomType, Task<bool>> optionsOnUnlockPressed;
		private ItemPriceViewModel _priceOfUnlock = ItemPriceViewModel.Default;
		private string _title;
		private string _messageText;
		private string _priceText;
		private bool _priceTextActive;
		private bool _buttonBucksIconActive;
		private bool _unlockTextActive;
		private LazyImageContainer _backSpriteLoader;
		private GymUnlockViewData _data;

		/// <summary>
		/// Precondition: data must not be null, since its fields are read on every path.
		/// </summary>
		public void SetData(
			GymUnlockViewData data,
			Func<RoomType, Task<bool>> optionsOnUnlockPressed)
		{
			this.optionsOnUnlockPressed = optionsOnUnlockPressed;
			Data = data;

			// In waiting mode the price is a default price with no formatters; otherwise the
			// unlock cost becomes an item price whose resource and currency totals are checked
			// against storage and wallet.
			if (IsInWaitingMode)
			{
				PriceOfUnlock = new ItemPriceViewModel(ItemPrice.Default, null, null);
			}
			else
			{
				PriceOfUnlock = new ItemPriceViewModel(data.UnlockCost.ToItemPrice()
					, new ResourcesTotalFormatter
					{
						LogicStorage = Storage,
						Colors = colors,
					},
					new CurrencyTotalFormatter
					{
						Wallet = Wallet,
						Colors = colors,
					});
			}
			
			Title = Data.Title;
			MessageText = data.MessageText;
			PriceText = data.PriceText;
			PriceTextActive = data.PriceTextActive;
			ButtonBucksIconActive = data.ButtonBucksIconActive;
			// A null provider leaves no loader, and the null-conditional call then skips the
			// high-resolution load.
			BackSpriteLoader = UnlockImageProvider?.GetImageFor(data.RoomName);
			BackSpriteLoader?.LoadHighRes(this);
		}
		
		[Binding]
		public void OnUnlockClick()
		{
			// Needs SetData to have run first so the callback is set; the returned task is not
			// awaited here.
			optionsOnUnlockPressed(Data.RoomName);
		}
	}

	/// <summary>
	/// Formats have/need totals as rich-text colour markup, picking from Colors for the enough,
	/// not-enough and neutral cases.
	/// </summary>
	public class TotalFormatterBase
	{
		public ColorTriad Colors { get; set; }
		public string GetFormattedString(int iHave, int iNeed)
		{
			// Equal amounts count as enough.
			bool notEnough = iHave < iNeed;

			// Sums floor(log10(n + 1)) for both amounts plus two; e.g. 120 and 4500 give 2 + 3 + 2
			// = 7, above 6, so need moves to a new line after the slash, while 50 and 300 give 1 +
			// 2 + 2 = 5 and stay on one line.
			float x = Mathf.Floor(Mathf.Log10(iHave + 1)) + Mathf.Floor(Mathf.Log10(iNeed + 1)) + 2;

			string separator = "";
			if (x > 6)
			{
				separator = "\r\n";
			}
			
			// When short, only the have amount takes the not-enough colour and the slash and need
			// stay neutral; when enough, the whole total takes the enough colour.
			return notEnough
				? $"<color={Colors.NotEnoughColor.ToRGBHex()}>{iHave}</color>" +
				  $"<color={Colors.NeutralColor.ToRGBHex()}>/{separator}{iNeed}</color>"
				: $"<color={Colors.EnoughColor.ToRGBHex()}>{iHave}/{separator}{iNeed}</color>";
		}
	}
	
	public class ResourcesTotalFormatter : TotalFormatterBase, IAmountFormatter<IResource>
	{
		public IStorage LogicStorage { get; set; }
		/// <summary>
		/// Compares the storage's count of the resource type with the amount required.
		/// </summary>
		public string Format(IResource thingToFormat)
		{
			int iHave = LogicStorage.GetResourcesCount(thingToFormat.Type);
			int iNeed = thingToFormat.Amount;
			return GetFormattedString(iHave, iNeed);
		}
	}

	public class CurrencyTotalFormatter : TotalFormatterBase,IAmountFormatter<MyGym.Logic.Currencies.ICurrency>
	{
		public IWallet Wallet { get; set; }
		/// <summary>
		/// Compares the wallet's balance of the currency type with the amount required.
		/// </summary>
		public string Format(MyGym.Logic.Currencies.ICurrency thingToFormat)
		{
			int iHave = Wallet.GetAmountOf(thingToFormat.Type);
			int iNeed = thingToFormat.Amount;
			return GetFormattedString(iHave, iNeed);
		}
	}
}
