// Stand-in for the AppsFlyer Unity SDK (global AppsFlyer, AFInAppEvents): keeps the settings it is
// given and writes every tracked event to the console; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;

public static class AppsFlyer
{
    public static string AppsFlyerKey { get; private set; }
    public static string AppId { get; private set; }
    public static string CurrencyCode { get; private set; }
    public static string CustomerUserId { get; private set; }

    public static void setAppsFlyerKey(string key) { AppsFlyerKey = key; }
    public static void setAppID(string appleAppId) { AppId = appleAppId; }
    public static void setCurrencyCode(string currencyCode) { CurrencyCode = currencyCode; }
    /// <summary>
    /// Empty here, so the number is dropped, while the real plugin passes it on to the native SDK.
    /// </summary>
    public static void setGCMProjectNumber(string googleGCMNumber) { }

    public static void setCustomerUserID(string customerUserId)
    {
        CustomerUserId = customerUserId;
        Console.WriteLine("[AppsFlyer] customer user id " + customerUserId);
    }

    /// <summary>
    /// callbackObject is ignored, so no conversion callbacks ever arrive; the real SDK delivers
    /// them to that named object.
    /// </summary>
    public static void init(string devKey, string callbackObject)
    {
        AppsFlyerKey = devKey;
        Console.WriteLine("[AppsFlyer] initialized");
    }

    public static void trackEvent(string eventName, string eventValue)
    {
        Console.WriteLine("[AppsFlyer] event " + eventName + (string.IsNullOrEmpty(eventValue) ? "" : " = " + eventValue));
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value));
        Console.WriteLine("[AppsFlyer] event " + eventName + " {" + values + "}");
    }
}

/// <summary>AppsFlyer's names of in-app events and their parameters.</summary>
public static class AFInAppEvents
{
    public const string LEVEL_ACHIEVED = "af_level_achieved";
    public const string PURCHASE = "af_purchase";
    public const string RATE = "af_rate";
    public const string TUTORIAL_COMPLETION = "af_tutorial_completion";

    public const string CONTENT_ID = "af_content_id";
    public const string CONTENT_TYPE = "af_content_type";
    public const string CURRENCY = "af_currency";
    public const string LEVEL = "af_level";
    public const string QUANTITY = "af_quantity";
    public const string RECEIPT_ID = "af_receipt_id";
    public const string REVENUE = "af_revenue";
    public const string SUCCESS = "af_success";
}
