/*
 * Converts version 18 saves to version 19 by splitting "Shop" in two. "InAppPurchases" keeps the
 * full original content. "Shopping" gets a copy without "purchaseHistory".
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class ShopSaveDivider : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version == 18;
        }

        protected override int GoalVersion => 19;

        protected override void ConvertInternal(JObject jObject)
        {
            JToken shop = jObject["Shop"];
            // Saves without "Shop" are left unchanged.
            if (shop == null)
            {
                return;
            }

            // The clone is taken before the move, so later edits to "Shopping" do not touch the
            // in-app data.
            JToken shopping = shop.DeepClone();

            JProperty inappProp = new JProperty("InAppPurchases", shop);

            // `shop.Parent` is the "Shop" property; replacing it renames the entry in place,
            // keeping its position.
            shop.Parent.Replace(inappProp);

            shopping.Children<JProperty>().FirstOrDefault(p => p.Name == "purchaseHistory")?.Remove();

            jObject["Shopping"] = shopping;
        }
    }
}
