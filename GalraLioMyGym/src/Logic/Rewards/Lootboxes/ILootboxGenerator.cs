/*
 * Creates lootboxes of any Lootbox subtype that has a parameterless constructor, optionally with
 * the top prize. It also prepares custom lootboxes, and LootboxType lists three sizes.
 */
using GalraLio.MyGym.Logic.Rewards.Lootboxes;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public interface ILootboxGenerator
    {
        T Create<T>(bool withMaxPrize = false) where T : Lootbox, new();
        CustomLootbox Prepare(CustomLootbox lootbox);
    }

    public enum LootboxType
    {
        Small,
        Medium,
        Big
    }
}
