using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

#if UNITY_ANDROID || UNITY_BLACKBERRY
using SimpleJSON;
#endif

public class GameEngineNewsfeedMenu : MonoBehaviour {
    AudioSource audioSource;
    public Image newsFeedImage;
    public GameEngineNewsfeedFeed feed = null;

    public CanvasGroup canvasGroupCloseButtonLeftLandscape;
    public Button buttonCloseButtonLeftLandscape;
    public CanvasGroup canvasGroupCloseButtonRightLandscape;
    public Button buttonCloseButtonRightLandscape;

    public CanvasGroup canvasGroupCloseButtonLeftPortrait;
    public Button buttonCloseButtonLeftPortrait;
    public CanvasGroup canvasGroupCloseButtonRightPortrait;
    public Button buttonCloseButtonRightPortrait;

    public Image imageHeaderLandscape;
    public Image imageHeaderPortrait;

    public CanvasGroup canvasGroupCloseButton;
    public Button buttonCloseButton;
    public float timeCloseButtonDelay = 2.0f;
    public float timeCloseButtonFadeIn = 1.0f;
    public float time = 0;
    public GameEngineMenuManager menuManager;

    public void Awake() {
        GameEngineInput.Instance.SendNavigationEvents(false);
        canvasGroupCloseButton.alpha = 0;
        time = 0;
        
        float position = Random.value;
        timeCloseButtonDelay = GameEngineAppConfig.Instance.appConfig.getFloat("Newsfeed/CloseButtonDelay", timeCloseButtonDelay * 1000)/1000;
        timeCloseButtonFadeIn = GameEngineAppConfig.Instance.appConfig.getFloat("Newsfeed/CloseButtonFade", timeCloseButtonFadeIn * 1000)/1000;

        if (GameEngineAppConfig.Instance.appConfig != null) {
            string pos = GameEngineAppConfig.Instance.appConfig.getString("Newsfeed/CloseButtonPosition", null);
            if (!string.IsNullOrEmpty(pos)) {
                if (pos.Equals("Left", System.StringComparison.OrdinalIgnoreCase)) position = 0;
                else if (pos.Equals("Right", System.StringComparison.OrdinalIgnoreCase)) position = 1;
            }
        }

        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
            if (position > 0.5) {
                buttonCloseButton = buttonCloseButtonRightPortrait;
                canvasGroupCloseButton = canvasGroupCloseButtonRightPortrait;                
            }
            else {
                buttonCloseButton = buttonCloseButtonLeftPortrait;
                canvasGroupCloseButton = canvasGroupCloseButtonLeftPortrait;                
            }
  
            buttonCloseButtonRightLandscape.gameObject.SetActive(false);
            canvasGroupCloseButtonRightLandscape.gameObject.SetActive(false);
            buttonCloseButtonLeftLandscape.gameObject.SetActive(false);
            canvasGroupCloseButtonLeftLandscape.gameObject.SetActive(false);
            
            buttonCloseButtonRightPortrait.gameObject.SetActive(true);
            canvasGroupCloseButtonRightPortrait.gameObject.SetActive(true);
            buttonCloseButtonLeftPortrait.gameObject.SetActive(true);
            canvasGroupCloseButtonLeftPortrait.gameObject.SetActive(true);

            buttonCloseButtonRightPortrait.interactable = false;
            buttonCloseButtonLeftPortrait.interactable = false;
            canvasGroupCloseButtonRightPortrait.alpha = 0;
            canvasGroupCloseButtonLeftPortrait.alpha = 0;

            imageHeaderLandscape.gameObject.SetActive(false);
            imageHeaderPortrait.gameObject.SetActive(true);
        }
        else {
            if (position > 0.5) {
                buttonCloseButton = buttonCloseButtonRightLandscape;
                canvasGroupCloseButton = canvasGroupCloseButtonRightLandscape;
            }
            else {
                buttonCloseButton = buttonCloseButtonLeftLandscape;
                canvasGroupCloseButton = canvasGroupCloseButtonLeftLandscape;
            }

            buttonCloseButtonRightLandscape.gameObject.SetActive(true);
            canvasGroupCloseButtonRightLandscape.gameObject.SetActive(true);
            buttonCloseButtonLeftLandscape.gameObject.SetActive(true);
            canvasGroupCloseButtonLeftLandscape.gameObject.SetActive(true);

            buttonCloseButtonRightPortrait.gameObject.SetActive(false);
            canvasGroupCloseButtonRightPortrait.gameObject.SetActive(false);
            buttonCloseButtonLeftPortrait.gameObject.SetActive(false);
            canvasGroupCloseButtonLeftPortrait.gameObject.SetActive(false);

            buttonCloseButtonRightLandscape.interactable = false;
            buttonCloseButtonLeftLandscape.interactable = false;
            canvasGroupCloseButtonRightLandscape.alpha = 0;
            canvasGroupCloseButtonLeftLandscape.alpha = 0;

            imageHeaderLandscape.gameObject.SetActive(true);
            imageHeaderPortrait.gameObject.SetActive(false);
        }
    }

	public void Start() {
        audioSource = GetComponent<AudioSource>();
		OnScreenPropertiesChanged();
		transform.SetAsLastSibling();
		GameEngineAnalytics.Instance.LogEvent("Newsfeed Show", new Dictionary<string, object> {
			{ "Campagin", feed.name },
		});
        GameEngineAds.Instance.ForceHideBanner(true);
        GameEngine.screenPropertiesChanged += this.OnScreenPropertiesChanged;

		GameEngineAds.Instance.WillShowInterstitial();
		buttonCloseButton.interactable = false;
    }

    public void OnScreenPropertiesChanged() {
        if (feed != null) {
            if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
                if (feed.imageTexturePortrait != null) {
                    newsFeedImage.sprite = Sprite.Create(feed.imageTexturePortrait, new Rect(0, 0, feed.imageTexturePortrait.width, feed.imageTexturePortrait.height), new Vector2(0.5f, 0.5f));
                    return;
                }
            }
            if (feed.imageTextureLandscape != null) {
                newsFeedImage.sprite = Sprite.Create(feed.imageTextureLandscape, new Rect(0, 0, feed.imageTextureLandscape.width, feed.imageTextureLandscape.height), new Vector2(0.5f, 0.5f));
            }
        }
    }

    public void Update() {
        time += Time.unscaledDeltaTime;
        if (time > timeCloseButtonDelay) {
            buttonCloseButton.interactable = true;
            canvasGroupCloseButton.alpha = (time - timeCloseButtonDelay) / timeCloseButtonFadeIn;
            if (canvasGroupCloseButton.alpha > 1.0f) canvasGroupCloseButton.alpha = 1.0f;
        }
    }

    void Close() {
        GameEngineAds.Instance.WillHideInterstitial();
        GameEngineNewsfeed.Instance.OnCloseNewsfeed();
        GameEngineAds.Instance.ForceHideBanner(false);
        GameEngine.screenPropertiesChanged -= this.OnScreenPropertiesChanged;
        GameEngineInput.Instance.SendNavigationEvents(true);
        Destroy(gameObject);
	}

	private IEnumerator callOnCloseDelayed() {
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + 0.5f) yield return null;
		Close();
	}

	public void OnCloseClicked() {
        audioSource.Play();
		StartCoroutine(callOnCloseDelayed());
		GameEngineAnalytics.Instance.LogEvent("Newsfeed Close");
	}

    private IEnumerator OpenAnalyticsURL(string url) {

        WWW www = new WWW(url);
        yield return www;
    }

    public void OnImageClicked() {
        audioSource.Play();
        if (feed.linkAnalyticsUrl != null) StartCoroutine(OpenAnalyticsURL(feed.linkAnalyticsUrl));
		GameEngineAnalytics.Instance.LogEvent("Newsfeed Click");
		Application.OpenURL(GameEngine.Instance.MakeAffiliateLink(feed.linkUrl));
    }

   

}
