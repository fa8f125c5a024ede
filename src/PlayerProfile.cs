using UnityEngine;

/// <summary>
/// The player's progress, kept in the storage under "Levels/&lt;level&gt;/...": unlocked levels, medals
/// (1 gold, 2 silver, 3 bronze, 0 none) and videos watched to unlock. The public fields last
/// for the session only.
/// </summary>
public class PlayerProfile : GameEngineSingleton<PlayerProfile>
{
    public int timeBonus;
    public string lastPlayedLevel;
    public string returnToMenuAfterGame;
    public bool returnedFromGame;

    static GameEnginePropertyList plist
    {
        get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; }
    }

    static string Key(string levelName, string value)
    {
        return "Levels/" + levelName + "/" + value;
    }

    static void Save()
    {
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
    }

    public bool IsLevelUnlocked(string levelName)
    {
        return levelName == "Level_1" || plist.getBool(Key(levelName, "Unlocked"), false);
    }

    /// <summary>
    /// Unlocks levelName itself, or with thisLevel false the level after it ("Level_4" after
    /// "Level_3").
    /// </summary>
    public void LevelUnlock(string levelName, bool thisLevel)
    {
        if (!thisLevel)
            levelName = "Level_" + (int.Parse(levelName.Replace("Level_", string.Empty)) + 1);
        plist.setBool(Key(levelName, "Unlocked"), true);
        Save();
    }

    public int GetLevelStars(string levelName)
    {
        return plist.getInt(Key(levelName, "Stars"), 0);
    }

    public void SetLevelStars(string levelName, int stars)
    {
        plist.setInt(Key(levelName, "Stars"), stars);
        Save();
    }

    /// <summary>
    /// Counts the medals of the levels Level_1 to Level_N: every scene but the first, the Menu.
    /// </summary>
    public void GetAllLevelStars(out int gold, out int silver, out int bronze, out int levelsWithStars)
    {
        gold = silver = bronze = levelsWithStars = 0;
        for (int i = 1; i < Application.levelCount; i++)
        {
            int stars = GetLevelStars("Level_" + i);
            if (stars == 1) gold++;
            else if (stars == 2) silver++;
            else if (stars == 3) bronze++;
            if (stars >= 1 && stars <= 3) levelsWithStars++;
        }
    }

    public int VideoWatchCountForLevel(string levelName)
    {
        return plist.getInt(Key(levelName, "Videos"), 0);
    }

    public void IncVideoWatchCountForLevel(string levelName)
    {
        plist.addInt(Key(levelName, "Videos"), 1);
        Save();
    }
}
