using UnityEngine;

/// <summary>
/// Level select menu: the level buttons start their levels through it.
/// </summary>
public class MenuGameMode : Menu
{
    public override void OnMenuOpen()
    {
        base.OnMenuOpen();
        GameEngineSingleton<PlayerProfile>.Instance.returnedFromGame = false;
    }

    /// <summary>
    /// Starts the level fresh, without a video time bonus from an earlier run.
    /// </summary>
    public void LoadLevel(string levelName, string levelReadableName, int levelIndex)
    {
        PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;
        profile.timeBonus = 0;
        profile.lastPlayedLevel = levelName;
        Application.LoadLevel(levelName);
    }

    public void OnLevelUnlocked()
    {
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Level Unlocked");
    }
}
