// Stand-in for the MoPub ads SDK's shared types (MoPubBase: SdkConfiguration, MediationSetting,
// AdPosition): plain holders of what the game passes.
using System.Collections.Generic;

public class MoPubBase
{
    public enum AdPosition
    {
        BottomCenter
    }

    public class SdkConfiguration
    {
        public string AdUnitId;
        public MediationSetting[] MediationSettings;
    }

    /// <summary>Network settings, filled with collection initializers ({ "npa", "1" }).</summary>
    public class MediationSetting : Dictionary<string, object>
    {
        public class AdMob : MediationSetting
        {
        }
    }
}
