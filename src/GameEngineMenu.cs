using UnityEngine;

/// <summary>
/// A menu screen with a CanvasGroup. The menu manager shows and hides it; the menu only reacts in
/// OnMenuOpen and OnMenuClosed.
/// </summary>
public class GameEngineMenu : MonoBehaviour
{
    public float openDelayTime;
    // Seconds the menu takes to close before OnMenuClosed, e.g. for a camera move to play.
    public float closeDelayTime;
    [HideInInspector] public CanvasGroup canvasGroup;

    internal int popedFrame = -1;

    // True from the moment a manager shows or pushes the menu (also while its open is delayed)
    // until it is hidden (also while its close is delayed).
    public bool IsOpen { get; internal set; }

    // True during the frame in which the menu became the top menu again through a pop.
    public bool menuPopedInThisFrame
    {
        get { return popedFrame == Time.frameCount; }
    }

    public virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // A menu first woken by the manager opening it stays open.
        if (IsOpen)
            return;
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        gameObject.SetActive(false);
    }

    public virtual void OnMenuOpen()
    {
    }

    public virtual void OnMenuClosed()
    {
    }
}
