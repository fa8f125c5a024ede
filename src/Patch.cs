/*
 * A singleton that exposes GameEnginePatch's property list and its download flags through
 * read-only properties. Each read fetches the current value from the GameEnginePatch instance
 * rather than a stored copy.
 */
using UnityEngine;

public class Patch : GameEngineSingleton<Patch>
{
    //
    // Property accessors
    //
    public GameEnginePropertyList plist
    {
        get { return GameEngineSingleton<GameEnginePatch>.Instance.plist; }
    }

    public bool isDownloading
    {
        get { return GameEngineSingleton<GameEnginePatch>.Instance.isDownloading; }
    }

    public bool hasDownloaded
    {
        get { return GameEngineSingleton<GameEnginePatch>.Instance.hasDownloaded; }
    }
}
