using UnityEngine;

/// <summary>
/// The pause menu of a level.
/// </summary>
public class MenuPause : Menu
{
    public void OnResumeClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameObject.Find("Game").GetComponent<Game>().Resume();
    }
}
