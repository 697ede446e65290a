// Stands in for AppAdvisory's sign-in and leaderboard service: it counts the requests to show the board.
namespace AppAdvisory.social
{
    public static class LeaderboardManager
    {
        public static int timesShown;

        public static void ShowLeaderboardUI()
        {
            timesShown++;
        }
    }
}
