// Stand-in for the Swrve SDK object (SwrveSDK) and its IapRewards: it records the events, user
// updates, purchases and IAPs it is given (Events, UserProperties), serves the remote config that a live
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

        public override string ToString()
        {
            string payload = Payload == null ? "" : string.Join(",", Payload.Select(p => p.Key + "=" + p.Value));
            return Type + (string.IsNullOrEmpty(Name) ? "" : " " + Name) + " {" + payload + "}";
        }
    }

    /// <summary>Seconds between the SDK's own refreshes of campaigns and resources.</summary>
    public static float RefreshSeconds = 60f;

    public SwrveConfig Config;
    public bool Initialized;

    /// <summary>Everything sent, in order.</summary>
    public readonly List<SwrveEvent> Events = new List<SwrveEvent>();
    /// <summary>The attributes of every UserUpdate, merged.</summary>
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
        Record("event", name, payload);
    }

    public void UserUpdate(Dictionary<string, string> attributes)
    {
        Dictionary<string, string> copy = attributes == null ? new Dictionary<string, string>() : new Dictionary<string, string>(attributes);
        foreach (KeyValuePair<string, string> pair in copy)
        {
            UserProperties[pair.Key] = pair.Value;
        }
        Record("user", "", copy);
    }

    public void Purchase(string item, string currency, int cost, int quantity)
    {
        Record("purchase", item, new Dictionary<string, string>
        {
            { "currency", currency },
            { "cost", cost.ToString() },
            { "quantity", quantity.ToString() }
        });
    }

    public void Iap(int quantity, string productId, double productPrice, string currency, IapRewards rewards)
    {
        Record("iap", productId, new Dictionary<string, string>
        {
            { "quantity", quantity.ToString() },
            { "price", productPrice.ToString(System.Globalization.CultureInfo.InvariantCulture) },
            { "currency", currency },
            { "store", "unknown" }
        });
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
        });
    }

    public void SendPushEngagedEvent(string pushId)
    {
        Record("push_engaged", pushId, null);
    }

    private void Record(string type, string name, Dictionary<string, string> payload)
    {
        SwrveEvent e = new SwrveEvent
        {
            Type = type,
            Name = name,
            Payload = payload == null ? null : new Dictionary<string, string>(payload)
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

    /// <summary>Calls ResourcesUpdatedCallback, if it has one, when asked for or every RefreshSeconds.</summary>
    internal void Tick(float now)
    {
        if (!Initialized)
        {
            return;
        }
        if (resourcesPending || now - lastRefresh >= RefreshSeconds)
        {
            resourcesPending = false;
            lastRefresh = now;
            if (ResourcesUpdatedCallback != null)
            {
                ResourcesUpdatedCallback();
            }
        }
    }

    /// <summary>Shows an in-app message: the global listener gets OnShowing, then OnShow.</summary>
    public SwrveMessageFormat ShowMessage(string name)
    {
        shownFormat = new SwrveMessageFormat();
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

/// <summary>The currencies and items that an IAP gives (Swrve's server reads them; nothing here does).</summary>
public class IapRewards
{
    public IapRewards()
    {
    }

    public IapRewards(string currencyName, long amount)
    {
    }

    public void AddCurrency(string name, long amount)
    {
    }

    public void AddItem(string name, long amount)
    {
    }
}
