// Stands in for the platform games service: records the achievements, scores and leaderboard views it is sent.
using System.Collections.Generic;

public static class GamesService
{
    public static List<string> achievements = new List<string>();
    public static List<(string board, long score)> scores = new List<(string board, long score)>();
    public static int leaderboardsShown;

    public static void ReportAchievement(string id) { achievements.Add(id); }
    public static void ReportScore(string board, long score) { scores.Add((board, score)); }
    public static void ShowLeaderboards() { leaderboardsShown++; }

    public static void Reset()
    {
        achievements.Clear();
        scores.Clear();
        leaderboardsShown = 0;
    }
}
