/// <summary>
/// The game's menu manager, found by the scene object name "MenuManager".
/// </summary>
public class MenuManager : GameEngineMenuManager
{
}
