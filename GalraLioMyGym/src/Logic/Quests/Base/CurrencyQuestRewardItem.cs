/*
 * Describes a currency reward as a base amount plus an optional random bonus between two bounds,
 * and converts it to a player reward. The abstract class formats the reward text and gives the
 * player reward, while the generic subclass creates amounts of currency T, adds two items together
 * and rolls the bonus in CalculateTotalReward. Items merge only with items of the same runtime
 * type, so coins combine with coins and not with another currency.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using System;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public abstract class CurrencyQuestRewardItem : IQuestRewardItem, IHasPlayerReward
    {
        /// <summary>
        /// Null only when the protected parameterless constructor was used; the addition operator
        /// relies on this.
        /// </summary>
        public ICurrency BaseReward { get; protected set; }
        public int BonusMinReward { get; protected set; }
        public int BonusMaxReward { get; protected set; }

        public abstract ICurrency CalculateTotalReward();
        
        public abstract IQuestRewardItem CombineWith(IQuestRewardItem another);

        /// <summary>
        /// A bonus minimum of zero or less shows only the base; a larger maximum shows a range, for
        /// example base 100 with 5..15 gives "100 +5..15"; otherwise the maximum alone is shown.
        /// </summary>
        public override string ToString()
        {
            if (BonusMinReward <= 0)
            {
                return $"{BaseReward}";
            }

            if (BonusMaxReward > BonusMinReward)
            {
                return $"{BaseReward} +{BonusMinReward}..{BonusMaxReward}";
            }

            return $"{BaseReward} +{BonusMaxReward}";
        }

        /// <summary>
        /// Возвращает строковое представление награды
        /// </summary>
        /// <param name="noBonusFormatString">Формат награды без бонуса например "Награда ({0})</param>
        /// <param name="singleBonusFormatString">Формат награды с одним бонусом например "{0} <color={1}>+{2}</color>"</param>
        /// <param name="rangeBonusFormatString">Формат награды с бонусом - рандомный диапазон например "{0} <color={1}>+{2}..{3}</color>"</param>
        /// <param name="bonusColorRGBHex">цвет строки бонуса</param>
        /// <returns></returns>
        public string ToString(string noBonusFormatString, string singleBonusFormatString, string rangeBonusFormatString, string bonusColorRGBHex)
        {
            // The same three cases as ToString, with base, color and bonus bounds passed in that
            // order as format arguments.
            if (BonusMinReward <= 0)
            {
                return String.Format(noBonusFormatString, BaseReward);
            }
            
            if (BonusMaxReward > BonusMinReward)
            {
                return String.Format(rangeBonusFormatString, BaseReward, bonusColorRGBHex, BonusMinReward, BonusMaxReward);
            }
            
            return String.Format(singleBonusFormatString, BaseReward, bonusColorRGBHex, BonusMinReward);
        }

        public bool MayBeCombinedWith(IQuestRewardItem another)
        {
            // The runtime types must match exactly, so two different currency instantiations never
            // combine.
            return another.GetType() == GetType();
        }

        /// <summary>
        /// Each read calls CalculateTotalReward, so each read rolls a new bonus.
        /// </summary>
        public Reward PlayerReward => new CurrencyReward(CalculateTotalReward());
    }

    public class CurrencyQuestRewardItem<T> : CurrencyQuestRewardItem where T : Currency<T>, new()
    {
        protected CurrencyQuestRewardItem()
        {
        }

        public CurrencyQuestRewardItem(ICurrency baseReward)
        {
            BaseReward = baseReward;
            BonusMinReward = 0;
            BonusMaxReward = 0;
        }

        public CurrencyQuestRewardItem(ICurrency baseReward, int bonusMinReward, int bonusMaxReward)
        {
            BaseReward = baseReward;
            BonusMinReward = bonusMinReward;
            BonusMaxReward = bonusMaxReward;
        }

        public CurrencyQuestRewardItem(int baseReward, int bonusMinReward, int bonusMaxReward)
        {
            BaseReward = Currency<T>.Create(baseReward);
            BonusMinReward = bonusMinReward;
            BonusMaxReward = bonusMaxReward;
        }

        public CurrencyQuestRewardItem(int baseReward = 0)
        {
            BaseReward = Currency<T>.Create(baseReward);
            BonusMinReward = 0;
            BonusMaxReward = 0;
        }

        /// <summary>
        /// An item with a null base returns the other operand itself; otherwise bases and both
        /// bonus bounds are added, so 100 with 5..15 plus 50 with 0..0 gives 150 with 5..15.
        /// </summary>
        public static CurrencyQuestRewardItem<T> operator +(CurrencyQuestRewardItem<T> left, CurrencyQuestRewardItem<T> right)
        {
            if (left.BaseReward == null)
            {
                return right;
            }

            if (right.BaseReward == null)
            {
                return left;
            }

            return new CurrencyQuestRewardItem<T>(Currency<T>.Create(left.BaseReward.Amount + right.BaseReward.Amount), left.BonusMinReward + right.BonusMinReward, left.BonusMaxReward + right.BonusMaxReward);
        }

        public override ICurrency CalculateTotalReward()
        {
            // Unity's integer Range excludes its maximum, so the bound is raised by one: base 100
            // with bonus 5..15 grants 105 to 115, and equal bounds grant exactly the minimum.
            return Currency<T>.Create(BaseReward.Amount + UnityEngine.Random.Range(BonusMinReward, BonusMaxReward + 1));
        }

        /// <summary>
        /// Throws for items of another type; the incoming item becomes the left operand of the
        /// addition.
        /// </summary>
        public override IQuestRewardItem CombineWith(IQuestRewardItem another)
        {
            if (!MayBeCombinedWith(another))
            {
                throw new Exception("Trying to combine different quest rewards");
            }

            var anotherCurrency = (CurrencyQuestRewardItem<T>)another;

            return anotherCurrency + this;
        }
    }
}
