/*
 * Holds one purchase record: the in-app id, platform, store, date, transaction id, app version and
 * money spent as decimal. The constructor takes platform and store last, after moneySpent, which
 * is a different order from the fields, so positional callers must follow the parameter list.
 */
using System;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public struct PurchaseHistoryItem
    {
        public string inAppId;
        public string platform;
        public string store;
        public DateTime purchaseDate;
        public string transactionId;
        public string appVersion;
        public decimal moneySpent;

        public PurchaseHistoryItem(string inAppId, DateTime purchaseDate, string transactionId, string appVersion, decimal moneySpent, string platform,
            string store)
        {
            this.inAppId = inAppId;
            this.purchaseDate = purchaseDate;
            this.transactionId = transactionId;
            this.appVersion = appVersion;
            this.moneySpent = moneySpent;
            this.platform = platform;
            this.store = store;
        }
    }
}
