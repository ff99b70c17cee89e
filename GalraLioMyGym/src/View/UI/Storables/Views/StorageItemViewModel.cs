/*
 * Extends the single-resource view model with a sell price derived from the resource's price in
 * coins.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.Utils;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Storables.Views
{
	[Binding]
	public class StorageItemViewModel : SingleResourceViewModel
	{
		public StorageItemViewModel(Resource resource) : base(resource)
		{
		}
		
		[Binding]
		public int SellPrice
		{
			get
			{
				var coins = CurrencyExchange.PriceInFitbucks(Resource.Type).Of<Coins>();
				// Divides the coin amount by its bucks exchange rate, takes 7.5 percent and
				// truncates with the int cast; e.g. 400 coins at rate 2 give 200 * 0.075 = 15.
				return (int)(coins.Amount / coins.BucksExchangeRate * 0.075f);
			}
		}
	}
}
