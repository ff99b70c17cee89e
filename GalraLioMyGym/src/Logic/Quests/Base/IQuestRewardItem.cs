using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    /// <summary>
    /// Items that merge: check MayBeCombinedWith before calling CombineWith.
    /// Merge contract: CombineWith may throw when MayBeCombinedWith returns false.
    /// </summary>
    public interface IQuestRewardItem
    {
        bool MayBeCombinedWith(IQuestRewardItem another);
        IQuestRewardItem CombineWith(IQuestRewardItem another);
    }
}
