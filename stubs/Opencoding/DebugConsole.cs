// Stand-in for the Opencoding in-game debug console (Opencoding.Console.DebugConsole): nothing is
// drawn; it holds whether the game asked for it to be visible.
namespace Opencoding.Console
{
    public static class DebugConsole
    {
        private static bool visible;

        public static bool IsVisible
        {
            get { return visible; }
            set
            {
                visible = value;
                UnityEngine.Debug.Log("[DebugConsole] IsVisible " + value);
            }
        }
    }
}
