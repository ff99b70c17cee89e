/*
 * Save component named "DailyBonus". It holds a DailyBonusDataNew value and an array of
 * DailyBonusItemLogicNew items, both null until assigned.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("DailyBonus")]
    public class DailyBonusSaveModel : IComponentSave
    {
        public DailyBonusDataNew data;
        public DailyBonusItemLogicNew[] items;
    }
}
