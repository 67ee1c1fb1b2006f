// Stand-in for the AppsFlyer Unity SDK (AppsFlyer, AppsFlyerTrackerCallbacks, the AppsFlyerSDK
// namespace): it records the rich events and whether device tracking is disabled, and answers
// through the callback object the game names, on a later frame, as the phone's SDK does: the
// conversion data of an organic install, and a receipt validated for the product in its purchase data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class AppsFlyer
{
    /// <summary>The conversion data that loadConversionData answers (an organic install).</summary>
    public static string ConversionData = "{\"af_status\":\"Organic\",\"media_source\":\"organic\",\"campaign\":\"\",\"is_first_launch\":\"true\"}";
    public static bool DeviceTrackingDisabled { get; private set; }
    /// <summary>Each rich event: "name {key=value, ...}".</summary>
    public static readonly List<string> Events = new List<string>();

    private static string validateListener;

    public static void setDeviceTrackingDisabled(bool disabled)
    {
        DeviceTrackingDisabled = disabled;
    }

    public static void setIsDebug(bool debug)
    {
    }

    public static void setAppID(string appId)
    {
    }

    public static void init(string devKey)
    {
    }

    public static void setGCMProjectNumber(string projectNumber)
    {
    }

    public static void setCustomerUserID(string userId)
    {
    }

    public static void setCurrencyCode(string currencyCode)
    {
    }

    public static string getAppsFlyerId()
    {
        return "1600000000000-0000000000000000001";
    }

    /// <summary>On a later frame, the object of that name gets didReceiveConversionData(ConversionData).</summary>
    public static void loadConversionData(string callbackObject)
    {
        NativeMessages.Send(callbackObject, "didReceiveConversionData", ConversionData);
    }

    /// <summary>Receipt validations answer to this object.</summary>
    public static void createValidateInAppListener(string callbackObject, string successMethod, string failureMethod)
    {
        validateListener = callbackObject;
    }

    /// <summary>On a later frame, the listener object gets didFinishValidateReceipt with the product id
    /// read from the purchase data, or didFinishValidateReceiptWithError.</summary>
    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price,
        string currency, Dictionary<string, string> extraParams)
    {
        string productId = null;
        try
        {
            productId = (string)JObject.Parse(purchaseData ?? "")["productId"];
        }
        catch (JsonException)
        {
        }
        if (validateListener == null)
        {
            return;
        }
        if (!string.IsNullOrEmpty(productId))
        {
            string result = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "product_id", productId },
                { "quantity", "1" },
                { "purchase_date_ms", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() }
            });
            NativeMessages.Send(validateListener, "didFinishValidateReceipt", result);
        }
        else
        {
            NativeMessages.Send(validateListener, "didFinishValidateReceiptWithError", "Invalid receipt");
        }
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value));
        Events.Add(eventName + " {" + values + "}");
    }
}

/// <summary>The object the SDK answers: each message raises the matching static event.</summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
    public static event Action<string> onReceiveConversionData;
    public static event Action<string> onReceiveConversionDataWithError;
    public static event Action<string> onFinishValidateReceipt;
    public static event Action<string> onFinishValidateReceiptWithError;
    public static event Action<string> onOpenAttribution;
    public static event Action<string> onOpenAttributionFailure;
    public static event Action onIAPBillingSuccess;
    public static event Action<string> onIAPBillingFailure;

    public void didReceiveConversionData(string conversionData)
    {
        onReceiveConversionData?.Invoke(conversionData);
    }

    public void didFinishValidateReceipt(string validateResult)
    {
        onFinishValidateReceipt?.Invoke(validateResult);
    }

    public void didFinishValidateReceiptWithError(string error)
    {
        onFinishValidateReceiptWithError?.Invoke(error);
    }
}

// The newer plugin's namespace: the code imports it; what it calls is declared above.
namespace AppsFlyerSDK
{
}
