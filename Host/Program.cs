// The start: plays the Unity player's part (the scene, the prefabs, the frames); its issue fills it.
namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
