/*
 * Turns a Cost into the icon and display name the UI shows for it, chosen by cost type: resource
 * costs use the storage icon entry at the index of their resource type, and bucks and coins costs
 * use fixed sprites or names. Both methods handle failure the same way. Any other type, or any
 * exception during lookup, is logged and answered with a fallback value.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.View.Data
{
    public static class CostExtension
    {
        // Get Sprite
        public static Sprite GetSprite(this Cost cost )
        {
            // Catches lookup failures such as a resource index outside the icon list or a missing
            // collection instance. The exception is logged and swallowed, so callers get null
            // instead of a throw.
            try
            {
                if ( cost.type == Cost.CostType.ResourcesOnly)
                    return SingletonResource<UI.GUICollections>.instance.storageIcons.items[(int)cost.resourceType].sprite;
                if ( cost.type == Cost.CostType.BucksOnly)
                    return SingletonResource<UI.GUICollections>.instance.GetSpriteBucks();
                if ( cost.type == Cost.CostType.CoinsOnly)
                    return SingletonResource<UI.GUICollections>.instance.GetSpriteCoins();

                Debug.LogError("Cost : no sprite for this type");
            }
            catch
            {
                Debug.LogError("Cost : can't retrieve sprite");
            }
            return null;
        }

        public static string GetName( this Cost cost )
        {
            try
            {
                if (cost.type == Cost.CostType.ResourcesOnly)
                    return SingletonResource<UI.GUICollections>.instance.storageIcons.items[(int)cost.resourceType].name;
                if ( cost.type == Cost.CostType.BucksOnly)
                    return "Fit Bucks";
                if ( cost.type == Cost.CostType.CoinsOnly)
                    return "Coins";

                Debug.LogError("Cost : no name for this type");
            }
            catch
            {
                Debug.LogError("Cost : can't retrieve name");
            }
            return "error";
        }
    }
}
