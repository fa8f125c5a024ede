/*
 * A modal dialog with up to three buttons, where only the buttons given a label are shown. Awake
 * finds the scene's MenuManager and blanks all three labels. The caller then fills in the labels
 * it wants and sets the delegates, and OnMenuOpen shows just the labelled buttons. A click plays
 * the click sound, calls PopMenu unless dontCloseOnButtonClick is set, and then invokes that
 * button's delegate if one is assigned. Closing destroys the dialog's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : Menu
{
    private MenuManager menuManager;
    public GameObject panelButtonLeft;
    public GameObject panelButtonRight;
    public GameObject panelButtonMiddle;
    public Image buttonImageLeft;
    public Image buttonImageRight;
    public Image buttonImageMiddle;
    public Text labelHeader;
    public Text labelTitle;
    public Text labelText;
    public Text labelButtonLeft;
    public Text labelButtonRight;
    public Text labelButtonMiddle;
    public onLeftButtonDelegate onLeftButton;
    public onRightButtonDelegate onRightButton;
    public onMiddleButtonDelegate onMiddleButton;
    public delegate void onLeftButtonDelegate();
    public delegate void onRightButtonDelegate();
    public delegate void onMiddleButtonDelegate();
    /// <summary>
    /// When true, a click only runs the delegate and leaves the dialog open, so the caller must
    /// close it some other way.
    /// </summary>
    public bool dontCloseOnButtonClick;

    public override void Awake()
    {
        base.Awake();

        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
            
        // Labels start empty so that any button whose text is not set after Awake runs stays
        // hidden when the menu opens.
        labelButtonLeft.text = string.Empty;
        labelButtonRight.text = string.Empty;
        labelButtonMiddle.text = string.Empty;
        panelButtonMiddle.gameObject.SetActive(false);
    }

    public virtual void OnLeftButtonClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // PopMenu is called before the delegate, so whatever the delegate does happens after this
        // dialog has been asked to close.
        if(!dontCloseOnButtonClick)
            menuManager.PopMenu();

        if(onLeftButton != null)
            onLeftButton();
    }

    public void OnRightButtonClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        if(!dontCloseOnButtonClick)
            menuManager.PopMenu();

        if(onRightButton != null)
            onRightButton();
    }

    public void OnMiddleButtonClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        if(!dontCloseOnButtonClick)
            menuManager.PopMenu();

        if(onMiddleButton != null)
            onMiddleButton();
    }

    /// <summary>
    /// Panel visibility is decided from the label text at open time, not at creation, so labels set
    /// after Awake still take effect.
    /// </summary>
    public override void OnMenuOpen()
    {
        if(labelButtonLeft.text != string.Empty)
            panelButtonLeft.SetActive(true);
        else
            panelButtonLeft.SetActive(false);
        
        if(labelButtonRight.text != string.Empty)
            panelButtonRight.SetActive(true);
        else
            panelButtonRight.SetActive(false);
        
        if(labelButtonMiddle.text != string.Empty)
            panelButtonMiddle.SetActive(true);
        else
            panelButtonMiddle.SetActive(false);

        base.OnMenuOpen();
    }

    /// <summary>
    /// Destroying on close makes each dialog instance single-use.
    /// </summary>
    public override void OnMenuClosed()
    {
        Destroy(gameObject);
    }
}
