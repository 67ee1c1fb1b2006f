/*
 * Holds the tunable game settings as Unity-serializable classes that JsonUtility can write and
 * read: advertising switches and in-app purchase products. A new GameConfig starts from hard-coded
 * defaults chosen by Application.platform. InitFromCachedData then replaces both parts with those
 * of another instance. IAPConfig keeps product and store types as strings built from enums.
 * DeepCopy copies one entry's fields into an existing entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Game
{
    [Serializable]
    public class AdsConfig
    {
        public bool footerBannerAdsEnabled;
        public bool interstitialAdsEnabled;
        public bool watchVideoEnabled;
        public int watchVideoDurationDelay;
        public int watchVideoQuantityInOneDay;
        public int watchVideoReward;

        /// <summary>
        /// The defaults switch every ad type off, while still filling in the video delay, the daily
        /// quantity and the reward numbers.
        /// </summary>
        public static AdsConfig GetDefault()
        {
            return new AdsConfig
            {
                footerBannerAdsEnabled = false,
                interstitialAdsEnabled = false,
                watchVideoEnabled = false,
                watchVideoDurationDelay = 300,
                watchVideoQuantityInOneDay = 10,
                watchVideoReward = 50
            };
        }
    }

    [Serializable]
    public class IAPConfig
    {
        public string iapType;
        public string defaultId;
        public string discountId;
        public string unityIapType;
        public int amount;
        public int amount2;
        public int amount3;
        public int extraPercentage;

        public bool isDiscount;
        public bool isLiveOps;
        public string saleTag;

        /// <summary>
        /// Enums are stored through ToString, so the serialized form holds their names rather than
        /// numbers. A new entry always starts with no discount, no live-ops flag and saleTag
        /// "None".
        /// </summary>
        public IAPConfig(IAPType inIAPType, string inDefaultId, string inDiscountId,
            ProductType productType, int inAmount1, int inAmount2, int inAmount3,
            int inExtraPercentage)
        {
            iapType = inIAPType.ToString();
            defaultId = inDefaultId;
            discountId = inDiscountId;
            unityIapType = productType.ToString();
            amount = inAmount1;
            amount2 = inAmount2;
            amount3 = inAmount3;
            extraPercentage = inExtraPercentage;
            isDiscount = false;
            isLiveOps = false;
            saleTag = "None";
        }

        /// <summary>
        /// Android and every other platform get the same three products: a consumable, a
        /// non-consumable and a subscription. Their amounts are 10, 20 and 30, and each has a
        /// default id and a sale id.
        /// </summary>
        public static IAPConfig[] GetDefault(RuntimePlatform platformType)
        {
            List<IAPConfig> iapConfigList;
            if (platformType == RuntimePlatform.Android)
            {
                iapConfigList = new List<IAPConfig>();
                iapConfigList.Add(new IAPConfig(IAPType.IAPType1,
                    Parameter.IAPPACK_CONS_02, Parameter.IAPPACK_CONS_02_SALE,
                    ProductType.Consumable, 10, 0, 0, 0));
                iapConfigList.Add(new IAPConfig(IAPType.IAPType2,
                    Parameter.IAPPACK_NONCONS_02, Parameter.IAPPACK_NONCONS_02_SALE,
                    ProductType.NonConsumable, 20, 0, 0, 0));
                iapConfigList.Add(new IAPConfig(IAPType.IAPType3,
                    Parameter.IAPPACK_NONRENEWSUB_02, Parameter.IAPPACK_NONRENEWSUB_02_SALE,
                    ProductType.Subscription, 30, 0, 0, 0));
                return iapConfigList.ToArray();
            }

            iapConfigList = new List<IAPConfig>();
            iapConfigList.Add(new IAPConfig(IAPType.IAPType1,
                Parameter.IAPPACK_CONS_02, Parameter.IAPPACK_CONS_02_SALE,
                ProductType.Consumable, 10, 0, 0, 0));
            iapConfigList.Add(new IAPConfig(IAPType.IAPType2,
                Parameter.IAPPACK_NONCONS_02, Parameter.IAPPACK_NONCONS_02_SALE,
                ProductType.NonConsumable, 20, 0, 0, 0));
            iapConfigList.Add(new IAPConfig(IAPType.IAPType3,
                Parameter.IAPPACK_NONRENEWSUB_02, Parameter.IAPPACK_NONRENEWSUB_02_SALE,
                ProductType.Subscription, 30, 0, 0, 0));
            return iapConfigList.ToArray();
        }

        /// <summary>
        /// Copies field by field into this existing instance. Every field is a value type or an
        /// immutable string, so afterwards the two instances share no mutable state.
        /// </summary>
        public void DeepCopy(IAPConfig other)
        {
            iapType = other.iapType;
            defaultId = other.defaultId;
            discountId = other.discountId;
            unityIapType = other.unityIapType;
            amount = other.amount;
            amount2 = other.amount2;
            amount3 = other.amount3;
            extraPercentage = other.extraPercentage;

            isDiscount = other.isDiscount;
            isLiveOps = other.isLiveOps;
            saleTag = other.saleTag;
        }
    }

    [Serializable]
    public class GameConfig
    {
        public IAPConfig[] iapConfigs;
        public AdsConfig adsConfig;

        public GameConfig()
        {
            iapConfigs = IAPConfig.GetDefault(Application.platform);
            adsConfig = AdsConfig.GetDefault();
        }

        public void InitFromCachedData(GameConfig other)
        {
            // Assigns references rather than copying, so this instance shares the array and the
            // AdsConfig object with other. A later edit made through either one is visible to
            // both.
            iapConfigs = other.iapConfigs;

            adsConfig = other.adsConfig;
        }

        public override string ToString()
        {
            // JsonUtility writes the public fields, including the nested IAPConfig entries and
            // AdsConfig, as one JSON string.
            return JsonUtility.ToJson(this);
        }
    }
}
