/*
 * Holds the timer label and star image that Game updates, and routes the pause button to Game.
 * Game calls Pause and Resume here to play the HUD pause animation or cross-fade back over 0.3
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hud : MonoBehaviour
{
    private Game game;
    private Animator animator;

    public AbilityPanel abilityPanel;

    public Button buttonPause;

    public Text labelTime;

    public Image imageStarRunning;
    public Sprite spriteStarGold;
    public Sprite spriteStarSilver;
    public Sprite spriteStarBronze;

    void Awake()
    {
        if(GameObject.Find("Game") != null)
            game = GameObject.Find("Game").GetComponent<Game>();

        animator = GetComponent<Animator>();
    }
	
	void Start ()
    {
        
    }
	
	void Update ()
    {

    }

    /// <summary>
    /// Game.Pause toggles, so this one button both pauses and unpauses.
    /// </summary>
    public void OnPauseClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        game.Pause();
    }

    public void Pause()
    {
        animator.Play("HudPause");
    }

    public void Resume()
    {
        animator.CrossFadeInFixedTime("HudResume", 0.3f, 0);
    }
}
