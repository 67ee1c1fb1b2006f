/*
 * Provides a single shared LeaderboardManager object, created lazily on the first read of Instance
 * and returned on every later read.
 */
namespace PriroNix.Leaderboard
{
    public class LeaderboardManager
    {
        private static LeaderboardManager _instance = null;
        public static LeaderboardManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LeaderboardManager();
                }

                return _instance;
            }
        }

        bool initialized;

        public void Init()
        {

        }

        public void BootUp()
        {

        }
    }
}
