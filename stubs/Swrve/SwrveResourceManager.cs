// Stand-in for the Swrve SDK's resource manager (remote config): it serves the user resources that a
// live campaign holds: the ads config that the game reads, with every ad on.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SwrveUnity.ResourceManager
{
    public class SwrveResource
    {
        public readonly Dictionary<string, string> Attributes;

        public SwrveResource(Dictionary<string, string> attributes)
        {
            Attributes = attributes;
        }

        /// <summary>The attribute read as T, or the default when it is missing or does not parse.</summary>
        public T GetAttribute<T>(string attributeName, T defaultValue)
        {
            string value;
            if (Attributes == null || !Attributes.TryGetValue(attributeName, out value) || value == null)
            {
                return defaultValue;
            }
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }

    public class SwrveResourceManager
    {
        /// <summary>Resource id to its attributes (name to value).</summary>
        private readonly Dictionary<string, SwrveResource> resources = new Dictionary<string, SwrveResource>
        {
            { "adsConfig", new SwrveResource(new Dictionary<string, string>
                {
                    { "footerBannerAdsEnabled", "1" }, { "interstitialAdsEnabled", "1" }, { "watchVideoEnabled", "1" },
                    { "watchVideoDurationDelay", "300" }, { "watchVideoQuantityInOneDay", "10" }, { "watchVideoReward", "75" }
                }) }
        };

        /// <summary>The resource with this id, or null.</summary>
        public SwrveResource GetResource(string resourceId)
        {
            SwrveResource resource;
            return resources.TryGetValue(resourceId, out resource) ? resource : null;
        }
    }
}
