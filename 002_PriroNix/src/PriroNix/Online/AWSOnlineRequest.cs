/*
 * Holds one AWS request's key, type, completion and success flags, returned data and finish
 * callback.
 */
using UnityEngine;

namespace PriroNix.Online
{
    public class AWSOnlineRequest
    {
        public string key;
        public bool done;
        public bool success;
        public string data;
        public AWSRequestType type;
        public OnAWSRequestFinished onAWSRequestFinished;
    }
}
