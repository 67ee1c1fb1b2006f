// Stand-in for the Opencoding in-game debug console (Opencoding.Console.DebugConsole): nothing is
// drawn; it records whether the game asked for it to be visible, and how often.
namespace Opencoding.Console
{
    public static class DebugConsole
    {
        private static bool visible;

        /// <summary>How many times the game set IsVisible.</summary>
        public static int VisibilityChanges;

        public static bool IsVisible
        {
            get { return visible; }
            set
            {
                visible = value;
                VisibilityChanges++;
                UnityEngine.Debug.Log("[DebugConsole] IsVisible " + value);
            }
        }
    }
}
