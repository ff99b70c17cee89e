/*
 * Holds at most one Account per currency type and changes balances through it, scheduling a save
 * after every Add or Spend. Accounts are created lazily on the first Add of a currency, or rebuilt
 * from a save in Deserialize, in both cases through the injected factory, and OnLoaded then
 * refreshes each of them. When loading is skipped, the wallet seeds itself with starting Coins and
 * FitBucks through Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
	public class Wallet : LogicComponent,
		IWallet, IPersistent<WalletSaveModel>
	{
		public Priority LoadPriority => Priority.Simple;
		
		[Inject]
		public IAccountFactory AccountFactory { get; set; }
		
		private readonly IDictionary<CurrencyType, Account> accounts =
			new Dictionary<CurrencyType, Account>();
		
		public int GetAmountOf( CurrencyType type )
		{
			// A currency with no account reads as a zero balance rather than null.
			return GetAccount( type )?.Amount ?? 0;
		}

		[CanBeNull]
		public Account GetAccount( CurrencyType currency )
		{
			return accounts.TryGetValue( currency, out Account userAccount )
				? userAccount
				: null;
		}

		public void Add( ICurrency currency )
		{
			Account account = GetAccount( currency.Type );

			// The first Add of a currency opens an empty account, so the added amount becomes its
			// whole balance.
			if( account == null )
			{
				account = AccountFactory.Create( currency.Type, 0 );
				accounts[currency.Type] = account;
			}

			account.Add( currency );
			
			ScheduleSave( ScheduledSaveType.SaveOnThisFrame );
		}

		public bool CanSpend( ICurrency currency )
		{
			return GetAmountOf( currency.Type ) >= currency.Amount;
		}

		public void Spend( ICurrency currency )
		{
			Account account = GetAccount( currency.Type );
			
			// Spending from a missing account, or beyond the balance, throws instead of letting
			// the balance go negative.
			if( account == null || !CanSpend( currency ) )
			{
				throw new Exception(
					$"Can not spend {currency} of {currency.Type}!" );
			}

			account.Spend( currency );
			
			ScheduleSave( ScheduledSaveType.SaveOnThisFrame );
		}
		
		public void OnPreLoad() { }
		
		public void OnLoaded( bool success )
		{
			foreach( Account account in accounts.Values )
			{
				account.Refresh();
			}
		}

		public void OnPostLoad( TimeSpan timePassedSinceSave, DateTime loadTimeUTC ) { }

		public void OnLoadSkipped()
		{
			Add( new Coins( 200 ));
			Add( new FitBucks( 10 ));
		}

		public void InitDefaultData() { }
		
		public WalletSaveModel Serialize()
		{
			return new WalletSaveModel
			{
				Accounts = accounts
					.Values
					.Select( account => account.ToSave() )
					.ToList(),
			};
		}

		
#region deserialization

		public bool Deserialize( WalletSaveModel save )
		{
			// Entries typed None are dropped, and a later entry of the same type replaces an
			// earlier one.
			foreach( AccountSaveModel accountSave
				in save.Accounts.Where( a => a.Type != CurrencyType.None ))
			{
				Account account = AccountFactory.Create( accountSave );
				accounts[accountSave.Type] = account;
			}

			return true;
		}
		
#endregion
	}
}
