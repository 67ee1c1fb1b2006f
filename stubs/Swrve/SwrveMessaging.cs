// Stand-in for the Swrve SDK's messaging and REST types that the project's own SwrveUnity files
// use but do not declare (SwrveMessage, SwrveMessageFormat, RESTResponse): empty holders, as the
// project reads nothing from them.
namespace SwrveUnity.Messaging
{
    public class SwrveMessage
    {
    }

    public class SwrveMessageFormat
    {
    }
}

namespace SwrveUnity.REST
{
    public class RESTResponse
    {
    }
}
