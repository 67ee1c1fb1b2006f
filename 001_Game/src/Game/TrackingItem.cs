/*
 * A tracked event name paired with its string key/value payload.
 */
using System.Collections.Generic;
using PriroNix;

namespace Game
{
    public class TrackingItem 
    {
        public string eventName;
        public Dictionary<string, string> payload;
    }
}
