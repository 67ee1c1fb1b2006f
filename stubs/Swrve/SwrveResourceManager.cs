// Stand-in for the Swrve SDK's resource manager (remote config): it serves the user resources it
// holds, which a test sets through SwrveSDK.SetUserResources.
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
        public Dictionary<string, SwrveResource> UserResources = new Dictionary<string, SwrveResource>();

        public void SetResources(Dictionary<string, Dictionary<string, string>> resources)
        {
            UserResources = new Dictionary<string, SwrveResource>();
            if (resources == null)
            {
                return;
            }
            foreach (KeyValuePair<string, Dictionary<string, string>> pair in resources)
            {
                UserResources[pair.Key] = new SwrveResource(new Dictionary<string, string>(pair.Value));
            }
        }

        /// <summary>The resource with this id, or null.</summary>
        public SwrveResource GetResource(string resourceId)
        {
            SwrveResource resource;
            return UserResources.TryGetValue(resourceId, out resource) ? resource : null;
        }
    }
}
