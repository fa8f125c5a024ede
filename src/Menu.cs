using UnityEngine;

/// <summary>
/// The game's menu base: an opened menu becomes the engine's location, named after its object.
/// </summary>
public class Menu : GameEngineMenu
{
    public override void OnMenuOpen()
    {
        base.OnMenuOpen();
        GameEngineSingleton<GameEngine>.Instance.location = gameObject.name;
    }
}
