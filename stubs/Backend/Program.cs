// Stand-in for the game's backend server (getProject, the online services, cloud save, time check);
// its issue fills it.
namespace Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
