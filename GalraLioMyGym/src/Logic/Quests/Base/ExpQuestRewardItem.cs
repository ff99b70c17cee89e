/*
 * Describes an experience reward as a base amount plus bonus bounds, formats it, adds two items
 * together and turns it into a player experience reward.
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
    public class ExpQuestRewardItem        : IQuestRewardItem, IHasPlayerReward
    {
        public readonly int baseReward;
        public readonly int bonusMinReward;
        public readonly int bonusMaxReward;

        /// <summary>
        /// Chains to the base-only constructor, then sets both bonus bounds; with that constructor
        /// the bounds stay zero.
        /// </summary>
        public ExpQuestRewardItem(int baseReward, int bonusMinReward, int bonusMaxReward) : this(baseReward)
        {
            this.bonusMinReward = bonusMinReward;
            this.bonusMaxReward = bonusMaxReward;
        }

        public ExpQuestRewardItem(int baseReward)
        {
            this.baseReward = baseReward;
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
            // Follows the same three cases as the currency item: no bonus, a range when the
            // maximum exceeds the minimum, or a single bonus.
            if (bonusMinReward <= 0)
            {
                return String.Format(noBonusFormatString, baseReward);
            }
            
            if (bonusMaxReward > bonusMinReward)
            {
                return String.Format(rangeBonusFormatString, baseReward, bonusColorRGBHex, bonusMinReward, bonusMaxReward);
            }
            
            return String.Format(singleBonusFormatString, baseReward, bonusColorRGBHex, bonusMinReward);
        }
        
        /// <summary>
        /// Matches only the exact same runtime type.
        /// </summary>
        public bool MayBeCombinedWith(IQuestRewardItem another)
        {
            return another.GetType() == GetType();
        }
        
        public IQuestRewardItem CombineWith(IQuestRewardItem another)
        {
            if (!MayBeCombinedWith(another))
            {
                throw new Exception("Trying to combine different quest rewards");
            }
            
            var anotherExp = (ExpQuestRewardItem)another;

            return anotherExp + this;
        }
        
        /// <summary>
        /// Shows only the base amount, without the bonus.
        /// </summary>
        public override string ToString()
        {
            return $"{baseReward}";
        }
        
        /// <summary>
        /// Adds bases and both bonus bounds: 200 with 10..30 plus 50 with 0..0 gives 250 with
        /// 10..30.
        /// </summary>
        public static ExpQuestRewardItem operator +(ExpQuestRewardItem left, ExpQuestRewardItem right)
        {
            return new ExpQuestRewardItem(left.baseReward + right.baseReward, left.bonusMinReward + right.bonusMinReward, left.bonusMaxReward + right.bonusMaxReward);
        }

        /// <summary>
        /// No random roll here: the player gets base plus the bonus maximum, so 200 with 10..30
        /// grants 230.
        /// </summary>
        public Reward PlayerReward => new ExpReward(baseReward + bonusMaxReward);
    }
}
