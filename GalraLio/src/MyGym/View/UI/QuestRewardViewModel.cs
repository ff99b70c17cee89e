/*
 * Abstract base for quest reward view models; it holds format strings for the no-bonus,
 * single-bonus and range-bonus cases plus a bonus colour, which some subclasses pass on when
 * formatting amounts.
 */
using GalraLio.MyGym.Logic.Quests.Base;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    [Binding]
    public abstract class QuestRewardViewModel
    {
        protected QuestRewardViewModel()
        {
        }

        public string NoBonusFormatString { get; set; }
        public string SingleBonusFormatString { get; set; }
        public string RangeBonusFormatString { get; set; }
        public Color BonusColor { get; set; }
    }
}
