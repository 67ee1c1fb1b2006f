// Stand-in for the Swrve SDK's messaging and REST types that the project's own SwrveUnity files
// use but do not declare (SwrveMessage, SwrveMessageFormat, RESTResponse): plain holders.
using System.Collections.Generic;
using SwrveUnity.Helpers;

namespace SwrveUnity.Messaging
{
    public class SwrveMessage
    {
        public int Id;
        public string Name;
        public List<SwrveMessageFormat> Formats = new List<SwrveMessageFormat>();
    }

    public class SwrveMessageFormat
    {
        public string Name;
        public SwrveMessage Message;
    }
}

namespace SwrveUnity.REST
{
    public class RESTResponse
    {
        public readonly string Body;
        public readonly WwwDeducedError Error;
        public readonly Dictionary<string, string> Headers;

        public RESTResponse(string body, WwwDeducedError error, Dictionary<string, string> headers)
        {
            Body = body;
            Error = error;
            Headers = headers;
        }
    }
}
