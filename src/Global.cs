/*
 * A scene-wide holder of HUD, ability panel, menu and audio references that other scripts reach by
 * finding the object named Global. Awake activates the HUD and caches its CanvasGroup, which Game
 * fades out once the summary is open.
 */
using UnityEngine;

public class Global : MonoBehaviour
{
    public AbilityPanel abilityPanel;
    public Hud hud;
    public CanvasGroup hudCanvasGroup;

    public MenuManager menuManager;

    public MenuPause menuPause;
    public MenuSummary menuSummary;

    public AudioClip audioClipHeartBeat;
    public AudioClip audioClipCheer;

    public void Awake()
    {
        hud.gameObject.SetActive(true);
        hudCanvasGroup = hud.GetComponent<CanvasGroup>();
    }

    void Start()
    {
        
    }

    void Update()
    {

    }
}
