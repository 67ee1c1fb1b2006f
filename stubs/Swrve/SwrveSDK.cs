// Stand-in for the Swrve SDK object (SwrveSDK) and its IapRewards: it records the events, user
// updates, purchases and IAPs it is given (Events, UserUpdates), serves the remote config that a live
// campaign holds (SwrveResourceManager), calls ResourcesUpdatedCallback a frame after Init, on resume
// and every RefreshSeconds, and shows in-app messages when a test says.
using System;
using System.Collections.Generic;
using System.Linq;
using SwrveUnity;
using SwrveUnity.Messaging;
using SwrveUnity.ResourceManager;
using UnityEngine;

public class SwrveSDK
{
    /// <summary>One thing sent to Swrve: Type is "event", "purchase", "iap", "user" or "push_engaged".</summary>
    public class SwrveEvent
    {
        public string Type;
        public string Name;
        public Dictionary<string, string> Payload;
        public IapRewards Rewards;

        public override string ToString()
        {
            string payload = Payload == null ? "" : string.Join(",", Payload.Select(p => p.Key + "=" + p.Value));
            return Type + (string.IsNullOrEmpty(Name) ? "" : " " + Name) + " {" + payload + "}";
        }
    }

    /// <summary>Seconds between the SDK's own refreshes of campaigns and resources.</summary>
    public static float RefreshSeconds = 60f;

    public int AppId;
    public string ApiKey;
    public SwrveConfig Config;
    public bool Initialized;

    /// <summary>Everything sent, in order.</summary>
    public readonly List<SwrveEvent> Events = new List<SwrveEvent>();
    /// <summary>Each UserUpdate's attributes, in order; UserProperties holds them merged.</summary>
    public readonly List<Dictionary<string, string>> UserUpdates = new List<Dictionary<string, string>>();
    public readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();

    public Action ResourcesUpdatedCallback;
    public ISwrveMessageListener GlobalMessageListener;
    public ISwrvePushNotificationListener PushNotificationListener;
    public ISwrveCustomButtonListener GlobalCustomButtonListener;

    private readonly SwrveResourceManager resourceManager = new SwrveResourceManager();
    private bool resourcesPending;
    private float lastRefresh;
    private SwrveMessageFormat shownFormat;
    private string userId;

    public SwrveResourceManager ResourceManager { get { return resourceManager; } }

    /// <summary>A random id made once and kept in PlayerPrefs, as the SDK keeps its user.</summary>
    public string UserId
    {
        get
        {
            if (string.IsNullOrEmpty(userId))
            {
                userId = PlayerPrefs.GetString("Swrve_UserId", "");
                if (string.IsNullOrEmpty(userId))
                {
                    userId = Guid.NewGuid().ToString();
                    PlayerPrefs.SetString("Swrve_UserId", userId);
                }
            }
            return userId;
        }
    }

    public void Init(int appId, string apiKey, SwrveConfig config)
    {
        AppId = appId;
        ApiKey = apiKey;
        Config = config;
        Initialized = true;
        Debug.Log("[Swrve] Init " + appId);
        RefreshResources();
    }

    /// <summary>A fixed stand-in token: the device has no push service here.</summary>
    public string GetFCM_DeviceToken()
    {
        return "swrve-standin-fcm-token";
    }

    public void NamedEvent(string name, Dictionary<string, string> payload)
    {
        Record("event", name, payload, null);
    }

    public void UserUpdate(Dictionary<string, string> attributes)
    {
        Dictionary<string, string> copy = attributes == null ? new Dictionary<string, string>() : new Dictionary<string, string>(attributes);
        UserUpdates.Add(copy);
        foreach (KeyValuePair<string, string> pair in copy)
        {
            UserProperties[pair.Key] = pair.Value;
        }
        Record("user", "", copy, null);
    }

    public void Purchase(string item, string currency, int cost, int quantity)
    {
        Record("purchase", item, new Dictionary<string, string>
        {
            { "currency", currency },
            { "cost", cost.ToString() },
            { "quantity", quantity.ToString() }
        }, null);
    }

    public void Iap(int quantity, string productId, double productPrice, string currency, IapRewards rewards)
    {
        Record("iap", productId, new Dictionary<string, string>
        {
            { "quantity", quantity.ToString() },
            { "price", productPrice.ToString(System.Globalization.CultureInfo.InvariantCulture) },
            { "currency", currency },
            { "store", "unknown" }
        }, rewards);
    }

    public void IapGooglePlay(string productId, double productPrice, string currency, IapRewards rewards, string purchaseData, string dataSignature)
    {
        Record("iap", productId, new Dictionary<string, string>
        {
            { "quantity", "1" },
            { "price", productPrice.ToString(System.Globalization.CultureInfo.InvariantCulture) },
            { "currency", currency },
            { "store", "google" },
            { "receipt", purchaseData },
            { "signature", dataSignature }
        }, rewards);
    }

    public void SendPushEngagedEvent(string pushId)
    {
        Record("push_engaged", pushId, null, null);
    }

    private void Record(string type, string name, Dictionary<string, string> payload, IapRewards rewards)
    {
        SwrveEvent e = new SwrveEvent
        {
            Type = type,
            Name = name,
            Payload = payload == null ? null : new Dictionary<string, string>(payload),
            Rewards = rewards
        };
        Events.Add(e);
        Debug.Log("[Swrve] " + e);
    }

    // ---- What a test (or the SwrveComponent's frames) drives ----

    /// <summary>Asks for ResourcesUpdatedCallback on the next frame (once initialized).</summary>
    public void RefreshResources()
    {
        resourcesPending = true;
    }

    /// <summary>Calls ResourcesUpdatedCallback now, if the SDK is initialized and has one.</summary>
    public void FireResourcesUpdated()
    {
        resourcesPending = false;
        lastRefresh = Time.realtimeSinceStartup;
        if (Initialized && ResourcesUpdatedCallback != null)
        {
            ResourcesUpdatedCallback();
        }
    }

    internal void Tick(float now)
    {
        if (!Initialized)
        {
            return;
        }
        if (resourcesPending || now - lastRefresh >= RefreshSeconds)
        {
            FireResourcesUpdated();
        }
    }

    /// <summary>Shows an in-app message: the global listener gets OnShowing, then OnShow.</summary>
    public SwrveMessageFormat ShowMessage(string name)
    {
        SwrveMessage message = new SwrveMessage { Id = Events.Count, Name = name };
        shownFormat = new SwrveMessageFormat { Name = name, Message = message };
        message.Formats.Add(shownFormat);
        if (GlobalMessageListener != null)
        {
            GlobalMessageListener.OnShowing(shownFormat);
            GlobalMessageListener.OnShow(shownFormat);
        }
        return shownFormat;
    }

    /// <summary>Closes the shown in-app message: the global listener gets OnDismiss.</summary>
    public void DismissMessage()
    {
        SwrveMessageFormat format = shownFormat;
        shownFormat = null;
        if (format != null && GlobalMessageListener != null)
        {
            GlobalMessageListener.OnDismiss(format);
        }
    }

    /// <summary>A press on a custom button of the shown message: the custom button listener gets
    /// the action, then the message closes.</summary>
    public void PressCustomButton(string action)
    {
        if (GlobalCustomButtonListener != null)
        {
            GlobalCustomButtonListener.OnAction(action);
        }
        DismissMessage();
    }
}

/// <summary>The currencies and items that an IAP gives, as Swrve records them.</summary>
public class IapRewards
{
    public readonly Dictionary<string, long> Currencies = new Dictionary<string, long>();
    public readonly Dictionary<string, long> Items = new Dictionary<string, long>();

    public IapRewards()
    {
    }

    public IapRewards(string currencyName, long amount)
    {
        AddCurrency(currencyName, amount);
    }

    public void AddCurrency(string name, long amount)
    {
        Currencies[name] = amount;
    }

    public void AddItem(string name, long amount)
    {
        Items[name] = amount;
    }
}
