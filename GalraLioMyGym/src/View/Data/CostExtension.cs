/*
 * Picks the icon sprite for a Cost by its type: the resource icon for resource-only costs, and the
 * bucks or coins sprite from the GUICollections singleton for those types. Any other type, or any
 * exception during lookup, is logged and returns null, so callers must handle null.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Storables;
using static GalraLio.MyGym.Data.Cost;
using static GalraLio.MyGym.Data.BalanceData.StorageBalance;

namespace GalraLio.MyGym.View.Data
{
    public static class CostExtension
    {
        public static Sprite GetSprite(this Cost cost)
        {
            // The bare catch swallows every exception from the singleton or icon lookup and falls
            // through to the null return.
            try
            {
                if (cost.type == CostType.ResourcesOnly)
                {
                    return Storable.GetIcon(cost.resourceType);
                }
                else if (cost.type == CostType.BucksOnly)
                {
                    return SingletonResource<GUICollections>.instance.GetSpriteBucks();
                }
                else if (cost.type == CostType.CoinsOnly)
                {
                    return SingletonResource<GUICollections>.instance.GetSpriteCoins();
                }
                else
                {
                    Debug.LogError("Cost : no sprite for this type");
                }
            }
            catch
            {
                Debug.LogError("Cost : can't retrieve sprite");
            }
            return null;
        }
    }
}
