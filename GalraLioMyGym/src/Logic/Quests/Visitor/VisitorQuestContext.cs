/*
 * Declares three callback signatures used around visitor quests. The first reports a stat increase
 * by exercise type and value. The other two hand over a VisitorQuestLogic, one to remove its
 * objectives and one to attempt a skip.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    public delegate void OnStatsUp_Delegate(ExerciseType type, int value);

    public delegate void RemoveObjectives_Delegate(VisitorQuestLogic quest);

    public delegate void OnTrySkipVisitorQuest_Delegate(VisitorQuestLogic quest);
}
