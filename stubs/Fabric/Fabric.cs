// Stand-in for Fabric (Fabric.Runtime, Fabric.Crashlytics, Fabric.Answers): it records that it was
// initialized; nothing is sent and nothing crashes.

namespace Fabric.Runtime
{
    public static class Fabric
    {
        public static bool Initialized { get; private set; }

        public static void Initialize()
        {
            Initialized = true;
        }
    }
}

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void SetUserIdentifier(string identifier)
        {
        }

        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
        }

        public static void ThrowNonFatal()
        {
        }

        /// <summary>On a phone the app dies; here nothing happens.</summary>
        public static void Crash()
        {
        }
    }
}

// Answers: the code imports the namespace and calls nothing in it.
namespace Fabric.Answers
{
}
