/// <summary>
/// An in-app product as set up in the build configuration.
/// </summary>
[System.Serializable]
public class GameEngineInAppProductDefinition
{
    public string identifier;
    public bool isConsumable;
    public bool disablesAds;
}
