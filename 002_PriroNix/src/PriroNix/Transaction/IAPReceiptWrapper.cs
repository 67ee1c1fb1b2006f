/*
 * Declares the callbacks for store initialization, purchase outcomes, receipt validation and
 * restore, and a struct that bundles a Unity IAP Product with its value, subscription interval and
 * receipt data.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace PriroNix.Transaction
{
    public delegate void OnIAPInitializeFailed(string failReason);
    public delegate void OnIAPInitializeSuccess(Product[] products);
    public delegate void OnIAPPurchaseFailed(string productID, PurchaseFailureReason reason);
    public delegate void OnIAPPurchaseSuccess(IAPTransaction transaction);
    public delegate void OnIAPPurchasePending(IAPTransaction transaction);
    public delegate void OnIAPPurchasePostponed(string productID);
    public delegate void OnIAPPurchaseValidated(bool isValid, string productID, string receipt, string reason);
    public delegate void OnIAPRestored(bool success);

    /// <summary>
    /// A value type, so each assignment copies every field, including the Product reference.
    /// </summary>
    public struct IAPReceiptWrapper
    {
        public Product product;

        public long productValue;
        public long intervalValue;
        public string intervalUnit; // day / month

        public string receiptData;
        public bool valid;
    }
}
