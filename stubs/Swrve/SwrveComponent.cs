// Stand-in for the Swrve SDK's SwrveComponent: the MonoBehaviour that holds the SDK object. It is
// created on first use if the scene has none, and its Update delivers the SDK's later callbacks.
using UnityEngine;
using SwrveUnity;

public class SwrveComponent : MonoBehaviour
{
    private static SwrveComponent instance;
    [System.NonSerialized] private SwrveSDK sdk;

    /// <summary>The component in the scene; one is made on a new object when none is there.</summary>
    public static SwrveComponent Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SwrveComponent>();
            }
            if (instance == null)
            {
                instance = new GameObject("SwrveComponent").AddComponent<SwrveComponent>();
            }
            return instance;
        }
    }

    public SwrveSDK SDK
    {
        get
        {
            if (sdk == null)
            {
                sdk = new SwrveSDK();
            }
            return sdk;
        }
    }

    public void Init(int appId, string apiKey, SwrveConfig config)
    {
        SDK.Init(appId, apiKey, config);
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Update()
    {
        SDK.Tick(Time.realtimeSinceStartup);
    }

    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            SDK.RefreshResources();
        }
    }
}
