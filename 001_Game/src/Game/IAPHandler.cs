/*
 * Manages in-app purchases through the ADV.IAP layer. It builds one IAPDataItem per IAP type from
 * the game config, registers each item's default ID (and its discount ID when different) as store
 * products, and copies store prices into the items. Purchase and pending callbacks only queue
 * transactions. Update calls FinishPurchase about once a second after the game is ready; it
 * confirms each queued transaction, grants and tracks the reward, saves, and then clears the
 * queue. Non-consumables are marked in saved data under their default ID so they are not granted
 * twice. Init must run first, then InitIAP or InitWithOnlineConfig to fill the item array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

using PriroNix.Transaction;

namespace Game
{
    /// <summary>
    /// Pairs a product's config with its store prices; the config's isDiscount flag decides which
    /// ID is bought and which price is shown.
    /// </summary>
    [Serializable]
    public class IAPDataItem
    {
        public IAPConfig config;
        public ProductType type;
        public string normalPrice;
        public string discountPrice;
        public string descriptionName;

        /// <summary>
        /// Example: with isDiscount true this returns discountId, otherwise defaultId.
        /// GetCurrentPrice follows the same flag, so the ID and the price shown always correspond.
        /// </summary>
        public string GetCurrentId()
        {
            string ret = config.defaultId;

            if (config.isDiscount)
                ret = config.discountId;

            return ret;
        }

        public string GetCurrentPrice()
        {
            string ret = normalPrice;

            if (config.isDiscount)
                ret = discountPrice;

            return ret;
        }
    }

    public class IAPHandler
    {
        /// <summary>
        /// Product list passed to ADV.IAP.Initialize. InitIAPObjects builds it with one or two
        /// entries per item.
        /// </summary>
        List<IAPProduct> iapProducts;
        public IAPDataItem[] iapItems;
        /// <summary>
        /// Products from a successful store initialization, kept so InitWithOnlineConfig can apply
        /// their prices again after replacing configs.
        /// </summary>
        Product[] storeProducts;

        Main main;
        UserData userData;
        GameSupport gameSupport;
        TrackingData trackingData;

        /// <summary>
        /// initialized limits InitIAPObjects to a single build. iapInitialized turns true only when
        /// the store reports success, and it gates both InitIAP and FinishPurchase.
        /// </summary>
        bool initialized = false;
        bool iapInitialized = false;

        float dtBuff = 0;
        /// <summary>
        /// Seconds between FinishPurchase passes; Init sets it to 1.
        /// </summary>
        float pendingPurchaseTimeCheck = 0;

        /// <summary>
        /// Transactions waiting for FinishPurchase. AddPendingTransactions keeps at most one per
        /// product ID.
        /// </summary>
        List<IAPTransaction> pendingTransactions;
       
        public IAPHandler()
        {
        }

        public void Init(Main inMain)
        {
            main = inMain;
            userData = inMain.userData;
            gameSupport = inMain.gameSupport;
            trackingData = gameSupport.trackingHandler.trackingData;

            dtBuff = 0;
            pendingPurchaseTimeCheck = 1f;

            iapProducts = new List<IAPProduct>();
            // Fixed at IAPTypeCount slots, indexed by (int)IAPType; InitIAPObjects fills exactly this
            // many from config.
            iapItems = new IAPDataItem[(int)IAPType.IAPTypeCount];
            pendingTransactions = new List<IAPTransaction>();
        }

        /// <summary>
        /// Builds the items from main.gameConfig, then registers products with the store only if no
        /// earlier initialization succeeded. The results come back through the OnIAPInitialize
        /// callbacks.
        /// </summary>
        public void InitIAP()
        {
            InitIAPObjects(main.gameConfig);

            if (!iapInitialized)
            {
                PriroNix.ADV.IAP.Initialize(
                    iapProducts.ToArray(),
                    OnIAPInitializeSuccess,
                    OnIAPInitializeFailed,
                    OnIAPPurchasePending,
                    PriroNix.Config.AppConfig.Instance.GetGoogleBillingKey());
            }
        }

        public void InitWithOnlineConfig(GameConfig gameConfig)
        {
            // InitIAPObjects builds only on its first call, so after that the loop below is what
            // applies the new configs. iapProducts is not rebuilt here. Cached store prices are
            // then synced again.
            InitIAPObjects(gameConfig);

            int count = gameConfig.iapConfigs.Length;
            for (int i = 0; i < count; i++)
            {
                IAPConfig iapConfig = gameConfig.iapConfigs[i];
                IAPType type = iapConfig.iapType.ToEnum<IAPType>();
                SetIAPDataItem(iapConfig, type);
            }

            if (storeProducts != null)
            {
                SyncProducts(storeProducts);
            }
        }

        public void Update(float dtSec)
        {
            dtBuff += dtSec;
            // Rewards are granted only while main.gameReady is true. The timer resets only after a
            // pass runs, so it keeps counting while the game is not ready.
            if (dtBuff >= pendingPurchaseTimeCheck && main.gameReady)
            {
                FinishPurchase();
                dtBuff = 0;
            }
        }

        /// <summary>
        /// The discount ID is bought while a discount is active; FinishPurchase still finds the
        /// item because the match takes the default or the discount ID.
        /// </summary>
        public void PurchaseIAP(IAPType iapType)
        {
            //check internet
            if (main.internetAvailable)
            {
                // Indexes by the enum value, so iapItems must already be filled. When offline, the
                // pop-up replaces the purchase and nothing is tracked.
                IAPDataItem iapDataItem = iapItems[(int)iapType];
                string productID = iapDataItem.GetCurrentId();
                gameSupport.trackingHandler.TrackInitiatePurchase(iapDataItem);

                // The result comes back through the callbacks: success queues the transaction for
                // FinishPurchase, and a failure is tracked only when the user cancelled.
                PriroNix.ADV.IAP.PurchaseIAP(productID, OnIAPPurchaseSuccess, OnIAPPurchaseFailure, OnIAPPurchasePostponed, OnIAPPurchaseValidated);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void RestorePurchase()
        {
            //check internet
            if (main.internetAvailable)
            {
                PriroNix.ADV.IAP.RestorePurchase(OnRestorePurchase);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public bool IsProcessingIAP()
        {
            return PriroNix.ADV.IAP.processingIAP;
        }

        /// <summary>
        /// Matches the default or the discount ID.
        /// </summary>
        public IAPDataItem GetIAP(string checkName)
        {
            IAPDataItem item = null;
            int count = iapItems.Length;

            for (int i = 0; i < count; i++)
            {
                IAPDataItem data = iapItems[i];
                // Returns the first match in array order, or null when no item has this ID. It
                // reads config from every slot, so it relies on InitIAPObjects having filled them
                // all.
                if (data.config.defaultId == checkName || data.config.discountId == checkName)
                {
                    item = data;
                    break;
                }
            }

            return item;
        }

        public string GetCurrencyCode(string iapID)
        {
            return PriroNix.ADV.IAP.GetCurrencyCode(iapID);
        }

        public decimal GetPrice(string iapID)
        {
            return PriroNix.ADV.IAP.GetPrice(iapID);
        }

        public void ReinitializeIAPHandler()
        {
            // Unlike InitIAP, this checks the store layer's own initialized state instead of
            // iapInitialized, and it reuses the product list built earlier.
            if (!PriroNix.ADV.IAP.IsInitialized())
            {
                PriroNix.ADV.IAP.Initialize(
                    iapProducts.ToArray(), 
                    OnIAPInitializeSuccess, 
                    OnIAPInitializeFailed, 
                    OnIAPPurchasePending,
                    PriroNix.Config.AppConfig.Instance.GetGoogleBillingKey());
            }
        }

        #region private

        void InitIAPObjects(GameConfig gameConfig)
        {
            if (!initialized)
            {
                // Exactly IAPTypeCount configs are read by position, but each item is stored in
                // the slot named by the config's iapType, so configs may come in any order. Each
                // type must appear once for the second loop to find every slot filled.
                int count = (int)IAPType.IAPTypeCount;
                for (int i = 0; i < count; i++)
                {
                    IAPConfig iapConfig = gameConfig.iapConfigs[i];
                    IAPType type = iapConfig.iapType.ToEnum<IAPType>();
                    iapItems[(int)type] = new IAPDataItem();

                    // Both prices start from the same fixed string. SyncProducts replaces them
                    // with the store's localized price once products arrive.
                    iapItems[(int)type].normalPrice = "$1.99";
                    iapItems[(int)type].discountPrice = "$1.99";

                    SetIAPDataItem(iapConfig, type);
                }

                iapProducts.Clear();
                for (int i = 0; i < count; i++)
                {
                    IAPDataItem iapDataItem = iapItems[i];
                    // Example: default ID "a" and discount ID "b" register two products of the
                    // item's type. When both IDs are equal, only one product is added, so the
                    // store gets no duplicate.
                    iapProducts.Add(new IAPProduct(iapDataItem.config.defaultId, iapDataItem.type));

                    if (iapDataItem.config.defaultId != iapDataItem.config.discountId)
                        iapProducts.Add(new IAPProduct(iapDataItem.config.discountId, iapDataItem.type));
                }

                initialized = true;
            }
        }

        void SetIAPDataItem(IAPConfig config, IAPType iapType)
        {
            ProductType productType = config.unityIapType.ToEnum<ProductType>();

            IAPDataItem iapDataItem = iapItems[(int)iapType];
            // The first call stores the given config object. Later calls keep the existing object
            // and call DeepCopy on it with the new config.
            if (iapDataItem.config != null)
            {
                iapDataItem.config.DeepCopy(config);
            }
            else
            {
                iapDataItem.config = config;
            }
          
            // The product type is parsed from the config string on every call, so a changed config
            // can switch between consumable and non-consumable handling in FinishPurchase.
            iapDataItem.type = productType;
        }

        IAPType GetIAPType(string id)
        {
            // IAPTypeCount serves as the not-found result. The array position equals the enum
            // value because InitIAPObjects stores each item in its type's slot.
            IAPType ret = IAPType.IAPTypeCount;
            int count = iapItems.Length;

            for (int i = 0; i < count; i++)
            {
                IAPDataItem data = iapItems[i];
                if (id == data.config.defaultId || id == data.config.discountId)
                {
                    ret = (IAPType)i;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// For each store product, the first item whose default ID matches takes the price as
        /// normalPrice; otherwise a discount ID match sets discountPrice. The localized title
        /// becomes descriptionName in both cases. When the two IDs are equal, only normalPrice is
        /// updated, and products that match no item are ignored.
        /// </summary>
        void SyncProducts(Product[] inProducts)
        {
            int dataCount = iapItems.Length;

            int count = inProducts.Length;
            for (int i = 0; i < count; i++)
            {
                string id = inProducts[i].definition.id;
                string price = inProducts[i].metadata.localizedPriceString;
                string description = inProducts[i].metadata.localizedTitle;

                for (int j = 0; j < dataCount; j++)
                {
                    IAPDataItem item = iapItems[j];
                    if (id == item.config.defaultId)
                    {
                        item.normalPrice = price;
                        item.descriptionName = description;
                        break;
                    }
                    else if (id == item.config.discountId)
                    {
                        item.discountPrice = price;
                        item.descriptionName = description;
                        break;
                    }
                }
            }
        }

        void AddPendingTransactions(IAPTransaction transaction)
        {
            // A transaction is dropped if one with the same product ID is already waiting, so a
            // product delivered by both the pending and the success callback is queued once.
            bool doAdd = true;
            int count = pendingTransactions.Count;
            for (int i = 0; i < count; i++)
            {
                IAPTransaction pendingTransaction = pendingTransactions[i];
                if (pendingTransaction.productID == transaction.productID)
                {
                    doAdd = false;
                    break;
                }
            }

            if (doAdd)
                pendingTransactions.Add(transaction);
        }

        #endregion

        #region IAP Callbacks

        void OnIAPInitializeSuccess(Product[] inProducts)
        {
            // A null product array leaves iapInitialized false, so a later InitIAP call will try
            // to initialize again.
            if (inProducts != null)
            {
                storeProducts = inProducts;
                SyncProducts(storeProducts);
                iapInitialized = true;
            }
        }

        void OnIAPInitializeFailed(string failedReason)
        {
        }

        void OnIAPPurchasePending(IAPTransaction transaction)
        {
            AddPendingTransactions(transaction);
        }

        void OnIAPPurchaseSuccess(IAPTransaction transaction)
        {
            AddPendingTransactions(transaction);
        }

        void OnIAPPurchaseFailure(string productID, PurchaseFailureReason purchaseFailReason)
        {
            string errorMsg = string.Empty;
            IAPDataItem iapDataItem = GetIAP(productID);

            switch (purchaseFailReason)
            {
                case PurchaseFailureReason.DuplicateTransaction:
                    errorMsg = "DuplicateTransaction";
                    break;
                case PurchaseFailureReason.Unknown:
                    errorMsg = "Unknown";
                    break;
                case PurchaseFailureReason.PurchasingUnavailable:
                    errorMsg = "PurchasingUnavailable";
                    break;
                case PurchaseFailureReason.UserCancelled:
                    // Of the failure reasons, only a user cancellation is tracked, and only when
                    // the product ID maps to a known item.
                    if(iapDataItem!=null)
                        gameSupport.trackingHandler.TrackIAPCancelled(iapDataItem);

                    break;
                default:
                    break;
            }
        }

        void OnIAPPurchasePostponed(string productID)
        {
        }

        void OnIAPPurchaseValidated(bool isValid, string productID, string receipt, string reason)
        {
        }

        void OnRestorePurchase(bool result)
        {
            if (result)
            {
            }
        }

        #endregion

        void FinishPurchase()
        {
            // Needs both a successful store initialization and internet. If either is missing, the
            // queue stays as it is and the next Update pass tries again.
            if (iapInitialized && main.internetAvailable)
            {
                int count = pendingTransactions.Count;
                if (pendingTransactions.Count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        IAPTransaction transaction = pendingTransactions[i];
                        string productID = transaction.productID;

                        // Each product is confirmed with the store, and transactions that are not
                        // valid are skipped.
                        if (!PriroNix.ADV.IAP.ConfirmPendingPurchase(productID).valid)
                            continue;

                        // The order counter goes up for every confirmed transaction before the
                        // item lookup and the ownership check, so it also counts confirmations
                        // that end up granting no reward.
                        trackingData.iapOrder++;

                        //IAP Data
                        IAPDataItem iapData = null;
                        int dataCount = iapItems.Length;

                        for (int j = 0; j < dataCount; j++)
                        {
                            IAPDataItem data = iapItems[j];
                            // The default or the discount ID, as GetIAP matches them.
                            if (data != null && (productID == data.config.defaultId || productID == data.config.discountId))
                            {
                                iapData = data;
                                break;
                            }
                        }

                        if (iapData == null)
                            continue;

                        bool doReward = true;

                        if (iapData.type == ProductType.NonConsumable)
                        {
                            // The ownership flag is stored under the default ID even when the
                            // discount ID was bought, so both IDs share one owned state.
                            int value = PriroNix.ADV.Save.GetInteger(iapData.config.defaultId);
                            if (value == 1)
                            {
                                doReward = false;
                            }
                        }

                        if (doReward)
                        {
                            //GAME CODE TO GIVE REWARD TO USER
                            TrackingHandler trackingHandler = gameSupport.trackingHandler;
                            int rewardAmount = iapData.config.amount;
                            int extraPercentage = iapData.config.extraPercentage;
                            if (extraPercentage > 0)
                            {
                                // Example: amount 200 with extraPercentage 25 gives a bonus of 50,
                                // so 250 is granted. Amount 7 with 25 percent gives 1.75, which
                                // floors to 1, so 8 is granted.
                                float bonus = extraPercentage * 0.01f * rewardAmount;
                                extraPercentage = Mathf.FloorToInt(bonus);
                                rewardAmount += extraPercentage;
                            }

                            int iapBoughtCurrencyMagnitude = 1; //because we not tracking any amount that user bought

                            trackingHandler.TrackIAP(iapData);
                            // The game-side tracking call runs first, then the ADV tracking call
                            // with the transaction, the tracking handler's currency and the
                            // granted amount including the bonus.
                            PriroNix.ADV.Tracking.TrackIAP(
                                true,
                                iapBoughtCurrencyMagnitude,
                                transaction,
                                trackingHandler.virtualItemCurrency,
                                rewardAmount);

                            IAPType iapType = GetIAPType(productID);

                            if (iapData != null)
                            {
                                // The reward type comes from the item's slot: the first type adds
                                // the computed amount to userData.testVal and the second sets
                                // adsRemoved. Any other type grants nothing here.
                                switch (iapType)
                                {
                                    case IAPType.IAPType1:
                                        userData.testVal += rewardAmount;
                                        break;
                                    case IAPType.IAPType2:
                                        userData.adsRemoved = true;
                                        break;
                                    //Packages
                                    default:
                                        break;
                                }
                            }

                            // The product is marked owned only after the reward is granted, so a
                            // later confirmation of the same non-consumable is stopped by the
                            // check above.
                            if (iapData.type == ProductType.NonConsumable)
                                PriroNix.ADV.Save.SetInteger(iapData.config.defaultId, 1);

                            // User properties are refreshed and the game is saved after each
                            // granted purchase, not once per pass.
                            trackingHandler.UpdateUserProperties();
                            main.Save();
                        }
                    }
                    // The whole queue is cleared after the loop, including transactions that were
                    // skipped as not valid or without a matching item.
                    pendingTransactions.Clear();
                }
            }
        }
    }

}
