using UnityEngine;

/// <summary>
/// The quality setting as a level; the quality levels are named Low, Medium and High.
/// </summary>
public class GameEngineQuality : GameEngineSingleton<GameEngineQuality>
{
    public enum QualityLevel { Low, Medium, High }

    public QualityLevel GetQualityLevelEnum()
    {
        return (QualityLevel)Mathf.Clamp(QualitySettings.GetQualityLevel(), (int)QualityLevel.Low, (int)QualityLevel.High);
    }
}
