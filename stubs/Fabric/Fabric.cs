// Stand-in for Fabric (Fabric.Runtime, Fabric.Crashlytics, Fabric.Answers): it records what it is
// given (initialization, the user id, custom and non-fatal exceptions, a test crash); nothing is
// sent and nothing crashes.
using System;
using System.Collections.Generic;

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
        public static string UserIdentifier { get; private set; }
        /// <summary>Each report: "name: reason", "non-fatal" or "crash".</summary>
        public static readonly List<string> Reports = new List<string>();

        public static void SetUserIdentifier(string identifier)
        {
            UserIdentifier = identifier;
        }

        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
            Reports.Add(name + ": " + reason);
        }

        public static void ThrowNonFatal()
        {
            Reports.Add("non-fatal");
        }

        /// <summary>On a phone the app dies; here the crash is only recorded.</summary>
        public static void Crash()
        {
            Reports.Add("crash");
        }
    }
}

// Answers: the code imports the namespace and calls nothing in it.
namespace Fabric.Answers
{
}
