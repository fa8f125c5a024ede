/// <summary>
/// Achievements and leaderboards through the games service, by index into the build
/// configuration's ids.
/// </summary>
public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter>
{
    /// <summary>
    /// An index counts only when the id array exists and the index lies in 0 to Length-1, so a null
    /// array or an index such as 3 with two configured ids is ignored rather than throwing.
    /// </summary>
    static bool HasId(string[] ids, int index)
    {
        return ids != null && index >= 0 && index < ids.Length;
    }

    public void UnlockAchievement(int index)
    {
        GameEngineBuildConfiguration config = GameEngine.buildConfiguration;
        // Both the support flag and a valid index are required, and otherwise nothing is reported.
        if (config.achievementsSupported && HasId(config.achievements, index))
            GamesService.ReportAchievement(config.achievements[index]);
    }

    public void SubmitScore(int score, int board)
    {
        GameEngineBuildConfiguration config = GameEngine.buildConfiguration;
        // The board index picks the leaderboard id; the score is passed second.
        if (config.leaderboardsSupported && HasId(config.leaderboards, board))
            GamesService.ReportScore(config.leaderboards[board], score);
    }

    public void ShowLeaderboards()
    {
        if (GameEngine.buildConfiguration.leaderboardsSupported)
            GamesService.ShowLeaderboards();
    }
}
