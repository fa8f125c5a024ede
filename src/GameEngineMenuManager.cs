using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A stack of menus. ShowMenu replaces what is shown, PushMenu opens a dialog over the current menu
/// and PopMenu closes the top one again.
/// </summary>
public class GameEngineMenuManager : MonoBehaviour
{
    public GameEngineMenu startMenu;

    private List<GameEngineMenu> menus = new List<GameEngineMenu>();
    // Counts ShowMenu calls, so a delayed open that another ShowMenu overtook is dropped.
    private int showRequest;

    public GameEngineMenu CurrentMenu
    {
        get { return menus.Count > 0 ? menus[menus.Count - 1] : null; }
    }

    public static GameEngineMenuManager globalMenuManager()
    {
        GameObject go = GameObject.Find("MenuManager");
        return go != null ? go.GetComponent<GameEngineMenuManager>() : null;
    }

    void Start()
    {
        if (startMenu != null)
            ShowMenu(startMenu, true, -1f);
    }

    /// <summary>
    /// closeAll closes every menu on the stack; otherwise only the top one is replaced and the
    /// menus below it stay. menu (null only closes) opens after delay seconds of unscaled time, or
    /// after its openDelayTime when delay is negative.
    /// </summary>
    public void ShowMenu(GameEngineMenu menu, bool closeAll, float delay)
    {
        showRequest++;
        int keep = closeAll ? 0 : Mathf.Max(menus.Count - 1, 0);
        List<GameEngineMenu> closing = menus.GetRange(keep, menus.Count - keep);
        menus.RemoveRange(keep, closing.Count);
        for (int i = closing.Count - 1; i >= 0; i--)
            Close(closing[i]);

        if (menu == null)
            return;

        menus.Add(menu);
        menu.IsOpen = true;
        if (delay < 0)
            delay = menu.openDelayTime;
        if (delay > 0)
            StartCoroutine(OpenDelayed(menu, delay, showRequest));
        else
            Open(menu);
    }

    public void PushMenu(GameEngineMenu menu)
    {
        if (CurrentMenu != null)
            CurrentMenu.GetComponent<CanvasGroup>().interactable = false;
        menus.Add(menu);
        menu.IsOpen = true;
        Open(menu);
    }

    public void PopMenu()
    {
        GameEngineMenu top = CurrentMenu;
        if (top == null)
            return;
        menus.RemoveAt(menus.Count - 1);
        GameEngineMenu below = CurrentMenu;
        if (below != null)
        {
            below.GetComponent<CanvasGroup>().interactable = true;
            below.popedFrame = Time.frameCount;
        }
        Close(top);
    }

    IEnumerator OpenDelayed(GameEngineMenu menu, float delay, int request)
    {
        float end = Time.unscaledTime + delay;
        while (Time.unscaledTime < end)
            yield return null;
        if (request == showRequest && menus.Contains(menu))
            Open(menu);
    }

    void Open(GameEngineMenu menu)
    {
        menu.gameObject.SetActive(true);
        CanvasGroup group = menu.GetComponent<CanvasGroup>();
        group.alpha = 1;
        group.interactable = menu == CurrentMenu;
        group.blocksRaycasts = true;
        menu.OnMenuOpen();
    }

    // Hidden first: OnMenuClosed may load a scene or destroy the menu.
    void Close(GameEngineMenu menu)
    {
        CanvasGroup group = menu.GetComponent<CanvasGroup>();
        group.interactable = false;
        group.blocksRaycasts = false;
        if (menu.closeDelayTime > 0)
            StartCoroutine(CloseDelayed(menu));
        else
            Hide(menu);
    }

    IEnumerator CloseDelayed(GameEngineMenu menu)
    {
        float end = Time.unscaledTime + menu.closeDelayTime;
        while (Time.unscaledTime < end)
            yield return null;
        Hide(menu);
    }

    void Hide(GameEngineMenu menu)
    {
        menu.GetComponent<CanvasGroup>().alpha = 0;
        menu.gameObject.SetActive(false);
        menu.IsOpen = false;
        menu.OnMenuClosed();
    }
}
