/*
 * A two-button dialog with a title, sub-header, body text and image fields that the caller fills
 * in. Awake finds the MenuManager, blanks both button labels and hides bigImage. Unlike Dialog,
 * each button calls PopMenu only when its own close flag is set, and both flags default to true.
 * The button's delegate runs after that call. Closing destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogImageAndText : Menu
{
    private MenuManager menuManager;
    public GameObject panelButtonLeft;
    public GameObject panelButtonRight;
    public GameObject panelSubHeader;
    public GameObject panelImage;
    public GameObject panelText;
    public Text labelImageText;
    public Text labelText;
    public Text labelSubHeader;
    public Text labelTitle;
    public Text labelButtonLeft;
    public Text labelButtonRight;
    public Image buttonImageLeft;
    public Image buttonImageRight;
    public Image image;
    public Image bigImage;
    public onLeftButtonDelegate onLeftButton;
    public onRightButtonDelegate onRightButton;
    public delegate void onLeftButtonDelegate();
    public delegate void onRightButtonDelegate();
    /// <summary>
    /// Setting either flag to false keeps the dialog open on that button, so its delegate can
    /// update the dialog in place.
    /// </summary>
    public bool closeOnLeftButtonClicked = true;
    public bool closeOnRightButtonClicked = true;

    public override void Awake()
    {
        base.Awake();

        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
            
        labelButtonLeft.text = string.Empty;
        labelButtonRight.text = string.Empty;

        bigImage.gameObject.SetActive(false);
    }

    public void OnLeftButtonClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        
        if(closeOnLeftButtonClicked)
            menuManager.PopMenu();

        if(onLeftButton != null)
            onLeftButton();
    }

    public void OnRightButtonClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        if(closeOnRightButtonClicked)
            menuManager.PopMenu();
        
        if(onRightButton != null)
            onRightButton();
    }

    /// <summary>
    /// Unlike Dialog, the button panels are not toggled by their label text here, so their
    /// visibility stays as set in the scene or by the caller.
    /// </summary>
    public override void OnMenuOpen()
    {
        base.OnMenuOpen();
            
    }

    public override void OnMenuClosed()
    {
        Destroy(gameObject);
    }
}
