// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): sign-in goes through the
// engine stand-in's Social, and a leaderboard's UI prints the scores kept for that board.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate() { return Instance; }

        public void ShowLeaderboardUI(string leaderboardId) { UnityEngine.Social.printBoard(leaderboardId); }
    }
}
