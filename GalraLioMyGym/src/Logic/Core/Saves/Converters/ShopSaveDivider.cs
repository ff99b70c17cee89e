/*
 * Moves saves from version 18 to 19 by splitting "Shop" into two sections. The original object is
 * renamed to "InAppPurchases" and keeps everything, and a copy without "purchaseHistory" is stored
 * as "Shopping".
 */
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class ShopSaveDivider : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version == 18;
        }

        public override int GoalVersion => 19;

        protected override void ConvertInternal(JObject jObject)
        {
            var shop = jObject["Shop"];
            if (shop == null)
            {
                return;
            }

            // The clone is taken before the swap, so "Shopping" starts with the full original
            // contents before purchaseHistory is removed from it.
            var shopClone = shop.DeepClone();

            var inAppPurchases = new JProperty("InAppPurchases", shop);
            // Here shop.Parent is the "Shop" JProperty, and replacing it renames the key to
            // "InAppPurchases" while keeping its original position.
            shop.Parent.Replace(inAppPurchases);

            var purchaseHistory = shopClone.Children<JProperty>().FirstOrDefault(p => p.Name == "purchaseHistory");
            purchaseHistory?.Remove();

            jObject["Shopping"] = shopClone;
        }
    }
}
