/*
 * Data types for in-app purchases: a product name with its Unity IAP ProductType, the receipt
 * fields read from Unity IAP's JSON, a transaction record built from a purchased Product and its
 * receipt, and the saved list of transaction IDs already confirmed.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace PriroNix.Transaction
{
    public class IAPProduct
    {
        public string name;
        public ProductType type;

        public IAPProduct(string inName, ProductType inType)
        {
            name = inName;
            type = inType;
        }
    }

    /// <summary>
    /// The fields of Unity IAP's receipt JSON, read with JsonUtility.
    /// </summary>
    [Serializable]
    public class ReceiptData
    {
        public string Payload;
        public string TransactionID;
    }

    public class IAPTransaction
    {
        public string productID;
        public decimal productPrice;
        public string currency;
        public ReceiptData receiptData;

        public IAPTransaction(Product product, int inQuantity, ReceiptData inReceiptData)
        {
            productID = product.definition.id;
            // The price is in the store's local currency, so it means something only together with
            // the ISO code read on the next line.
            productPrice = product.metadata.localizedPrice;
            currency = product.metadata.isoCurrencyCode;
            receiptData = inReceiptData;
        }
    }

    /// <summary>
    /// Transaction IDs already confirmed, kept in the save data.
    /// </summary>
    [Serializable]
    public class ReceivedTransactions
    {
        public List<string> data;
    }
}
