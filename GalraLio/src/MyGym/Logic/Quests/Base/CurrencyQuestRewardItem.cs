using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.Quests.Base
{
	/// <summary>
	/// A currency reward is a fixed base plus an optional bonus range, shown by ToString and rolled
	/// by CalculateTotalReward.
	/// </summary>
	public abstract class CurrencyQuestRewardItem : IQuestRewardItem, IHasPlayerReward
	{
		public ICurrency BaseReward { get; protected set; }
		public int BonusMinReward { get; protected set; }
		public int BonusMaxReward { get; protected set; }
		
		public override string ToString()
		{
			// For example, base 50 with bonus 5..10 gives "50 +5..10", with bonus 5..5 gives "50
			// +5", and with a bonus min of 0 gives "50".
			if( BonusMinReward <= 0 ) return $"{BaseReward}";
			if( BonusMaxReward > BonusMinReward ) return $"{BaseReward} +{BonusMinReward}..{BonusMaxReward}";

			return $"{BaseReward} +{BonusMaxReward}";
		}
		
		public string ToString( string noBonusFormatString, 
			string singleBonusFormatString, 
			string rangeBonusFormatString,
			string bonusColorRGBHex )
		{
			if( BonusMinReward <= 0 )
			{
				return string.Format( noBonusFormatString, BaseReward );
			}

			if( BonusMaxReward > BonusMinReward )
			{
				// Format arguments: {0} base, {1} colour, {2} bonus min, {3} bonus max.
				return string.Format( rangeBonusFormatString,
					BaseReward,
					bonusColorRGBHex,
					BonusMinReward,
					BonusMaxReward );
			}

			return string.Format( singleBonusFormatString, 
				BaseReward, 
				bonusColorRGBHex, 
				BonusMinReward );
		}

		public bool MayBeCombinedWith( IQuestRewardItem another )
		{
			// Matches only the exact runtime type, so Coins and FitBucks items never merge with
			// each other.
			return another.GetType() == GetType();
		}

		public abstract ICurrency CalculateTotalReward();
		public abstract IQuestRewardItem CombineWith( IQuestRewardItem another );

		public Reward PlayerReward => new CurrencyReward( CalculateTotalReward() );
	}
	
	public class CurrencyQuestRewardItem<T> : CurrencyQuestRewardItem
		where T : Currency<T>, new()
	{
		protected CurrencyQuestRewardItem() { }

		public CurrencyQuestRewardItem( ICurrency baseReward )
		{
			BaseReward = baseReward;
			
			BonusMinReward = 0;
			BonusMaxReward = 0;
		}
		
		public CurrencyQuestRewardItem( ICurrency baseReward,
			int bonusMinReward, 
			int bonusMaxReward )
		{
			BaseReward = baseReward;

			BonusMinReward = bonusMinReward;
			BonusMaxReward = bonusMaxReward;
		}

		public CurrencyQuestRewardItem( int baseReward, 
			int bonusMinReward, 
			int bonusMaxReward )
		{
			BaseReward = Currency<T>.Create( baseReward );

			BonusMinReward = bonusMinReward;
			BonusMaxReward = bonusMaxReward;
		}
		
		public CurrencyQuestRewardItem( int baseReward = 0 )
		{
			BaseReward = Currency<T>.Create( baseReward );
			
			BonusMinReward = 0;
			BonusMaxReward = 0;
		}

		public static CurrencyQuestRewardItem<T> operator +( CurrencyQuestRewardItem<T> left,
			CurrencyQuestRewardItem<T> right )
		{
			// If one side has no base reward, the other operand is returned as the same instance.
			if( left.BaseReward == null ) return right;
			if( right.BaseReward == null ) return left;
			
			return new CurrencyQuestRewardItem<T>(
				Currency<T>.Create( left.BaseReward.Amount + right.BaseReward.Amount ), 
				left.BonusMinReward + right.BonusMinReward,
				left.BonusMaxReward + right.BonusMaxReward );
		}

		public override ICurrency CalculateTotalReward()
		{
			// The bonus is rolled again on every call, so each read of PlayerReward can give a
			// different amount.
			return Currency<T>.Create( BaseReward.Amount
				+ UnityEngine.Random.Range( BonusMinReward, BonusMaxReward + 1 ) );
		}

		public override IQuestRewardItem CombineWith( IQuestRewardItem another )
		{
			if( !MayBeCombinedWith( another ) )
			{
				throw new Exception( "Trying to combine different quest rewards" );
			}
			
			CurrencyQuestRewardItem<T> rewardItem = ( CurrencyQuestRewardItem<T> )another;
			// Adding base amounts, bonus mins and bonus maxes separately gives the same total
			// whichever item comes first.
			return rewardItem + this;
		}
	}
	
	/// <summary>
	/// Experience reward with the same base-plus-bonus layout as the currency items.
	/// </summary>
	public class ExpQuestRewardItem : IQuestRewardItem, IHasPlayerReward
	{
		public readonly int baseReward;
		public readonly int bonusMinReward;
		public readonly int bonusMaxReward;

		public ExpQuestRewardItem( int baseReward,
			int bonusMinReward, 
			int bonusMaxReward ) : 
			this( baseReward )
		{
			this.bonusMinReward = bonusMinReward;
			this.bonusMaxReward = bonusMaxReward;
		}

		public ExpQuestRewardItem( int baseReward )
		{
			this.baseReward = baseReward;
		}
		
		public string ToString(  string noBonusFormatString, 
			string singleBonusFormatString, 
			string rangeBonusFormatString,
			string bonusColorRGBHex )
		{
			if( bonusMinReward <= 0 )
			{
				return string.Format( noBonusFormatString, baseReward );
			}

			if( bonusMaxReward > bonusMinReward )
			{
				return string.Format( rangeBonusFormatString,
					baseReward,
					bonusColorRGBHex,
					bonusMinReward,
					bonusMaxReward );
			}

			return string.Format( singleBonusFormatString, 
				baseReward, 
				bonusColorRGBHex, 
				bonusMinReward );
		}

		public bool MayBeCombinedWith( IQuestRewardItem another )
		{
			return another.GetType() == GetType();
		}

		public IQuestRewardItem CombineWith( IQuestRewardItem another )
		{
			if( !MayBeCombinedWith( another ) )
			{
				throw new Exception( "Trying to combine different quest rewards" );
			}
			
			ExpQuestRewardItem rewardItem = ( ExpQuestRewardItem )another;
			return rewardItem + this;
		}
		
		public override string ToString()
		{
			return $"{baseReward}";
		}

		public static ExpQuestRewardItem operator +( ExpQuestRewardItem left,
			ExpQuestRewardItem right )
		{
			return new ExpQuestRewardItem(
				left.baseReward + right.baseReward, 
				left.bonusMinReward + right.bonusMinReward,
				left.bonusMaxReward + right.bonusMaxReward );
		}

		/// <summary>
		/// Experience pays the base plus the maximum bonus, with no roll.
		/// </summary>
		public Reward PlayerReward => new ExpReward( baseReward + bonusMaxReward );
	}

	public struct QuestRewards
	{
		public readonly List<IQuestRewardItem> RewardItems;
		
		/// <summary>
		/// Items are grouped by runtime type and each group is merged. For example, coins 10 and
		/// coins 20 plus experience 5 become coins 30 and experience 5.
		/// </summary>
		public QuestRewards( IEnumerable<IQuestRewardItem> rewardItems )
		{
			RewardItems = rewardItems
				.GroupBy( item => item.GetType() )
				.SelectMany( CombineMultiple )
				.ToList();
		}

		public QuestRewards( params IQuestRewardItem[] rewardItems )
			: this( ( IEnumerable<IQuestRewardItem> ) rewardItems ) { }

		/// <summary>
		/// Null when the rewards hold no coin item.
		/// </summary>
		public CurrencyQuestRewardItem<Coins> coins => RewardItems.OfType<CurrencyQuestRewardItem<Coins>>().FirstOrDefault();
		public ExpQuestRewardItem experience => RewardItems.OfType<ExpQuestRewardItem>().FirstOrDefault();
		
		private static IEnumerable<IQuestRewardItem> CombineMultiple( IGrouping<Type, IQuestRewardItem> grouping, int index )
		{
			List<IQuestRewardItem> combined = new List<IQuestRewardItem>();

			bool first = true;

			foreach( IQuestRewardItem reward in grouping )
			{
				if( first )
				{
					first = false;
					combined.Add( reward );

					continue;
				}

				bool doesNotCombine = true;

				foreach( IQuestRewardItem newCombine in combined )
				{
					if( reward.MayBeCombinedWith( newCombine ) )
					{
						// The loop breaks right after changing the list, so the enumeration never
						// goes on over the modified collection.
						combined.Remove( newCombine );
						combined.Add( newCombine.CombineWith( reward ) );

						doesNotCombine = false;
						break;
					}
				}

				if( doesNotCombine )
				{
					combined.Add( reward );
				}
			}

			return combined;
		}

		public static QuestRewards operator +( QuestRewards qr1, QuestRewards qr2 )
		{
			// Combined lists go back through the constructor, so items of the same type merge
			// again.
			return new QuestRewards(
				qr1.RewardItems.Concat( qr2.RewardItems ) );
		}

		public static QuestRewards operator +( QuestRewards qr1, IQuestRewardItem item )
		{
			return new QuestRewards(
				qr1.RewardItems.Concat( new[] {item} ) );
		}

		public IEnumerable<Reward> ToPlayerRewards()
		{
			// Only items that implement IHasPlayerReward produce a player reward. Other items are
			// skipped.
			return RewardItems.OfType<IHasPlayerReward>().Select( item => item.PlayerReward );
		}
	}
}
