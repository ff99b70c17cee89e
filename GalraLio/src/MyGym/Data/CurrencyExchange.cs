using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
    public sealed class CurrencyExchange
    {
        //---------- METHODS -------------------------------------------------------------------

        public static int RecourcePriceInFitbucks(PlayerProfile.ResourceType resourceType)
        {
            // Any lookup failure, such as a missing resource type, logs an error and gives a price
            // of 0.
            try
            {
                var info = DataTables.instance.resourceShop[resourceType];
                return info.bucks;
            }
            catch
            {
                Debug.LogError("Cost : no price for resource");
            }

            return 0;
        }

        /// <summary>
        /// The bucks price of one unit of a storable resource: its id names the resource type of
        /// the resource shop (e.g. "Expand_01"). An unknown id logs an error and gives 0.
        /// </summary>
        public static int PriceInFitbucks(StorableType storableType)
        {
            if (storableType != null && System.Enum.TryParse(storableType.Id, out PlayerProfile.ResourceType resourceType))
            {
                return RecourcePriceInFitbucks(resourceType);
            }

            Debug.LogError("Cost : no price for resource " + storableType?.Id);
            return 0;
        }

        public static int CoinsToFitBucks(int coins)
        {
            // Rounds up. For example, 150 coins at a rate of 0.01 give 1.5, which is charged as 2.
            return Mathf.CeilToInt(coins * DataTables.instance.balanceData.Costs.coinsToBucksRate);
        }
    }
}
