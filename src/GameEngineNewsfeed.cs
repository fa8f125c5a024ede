using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#if UNITY_ANDROID || UNITY_BLACKBERRY   
using SimpleJSON; 
#endif

/// <summary>
/// Handles internal cross app marketing
/// </summary>
[Prefab]
public class GameEngineNewsfeed : GameEngineSingleton<GameEngineNewsfeed> {

	/// <summary>
	/// Array of GameEngineNewsfeedFeed. Fetched from cloud 
	/// </summary>
	ArrayList feeds;
    public GameObject gameEngineNewsFeedMenuPrefab = null;
	private GameEngineNewsfeedMenu gameEngineNewsFeedMenu = null;
    private int showEverySeconds = 60 * 60;
	private System.DateTime nextShowDate;
	private string showLocations = null;
	private string hideLocations = null;

    private int showEverySecondsPaid = 0;
    private int showEverySecondsNoAds = 0;
    [HideInInspector]
	public bool isShowing = false;
    public int pacingFirstInterstitialAfterMinutes = 0;

	void Awake() {
		GameEngineAppConfig.appConfigDownloadedEvent += this.OnAppConfigDownloaded;
        GameEngine.locationChangedEvent += OnLocationChanged;
		GameEngineAds.OnAdStatusChanged += OnAdStatusChanged;

		nextShowDate = GameEngineStorage.Instance.plist.getDate("NewsfeedNextShownDate", System.DateTime.MinValue);
	}

    public void OnLocationChanged(string location) {
        OnShowNewsfeed();
    }

    public bool imageIsDownloadingPortrait = false;
    public bool imageIsDownloadingLandscape = false;

    // Download the image and save it into a file
    public Texture2D DownloadNewsfeedImage(WWW www, string filename, string filepath) {
        Texture2D image = null;

        byte[] imageData;
        if (filename.Contains(".jpg")) {
            imageData = www.texture.EncodeToJPG();
        }
        else {
            imageData = www.texture.EncodeToPNG();
        }

        image = new Texture2D(4, 4);
        image.LoadImage(imageData);
        GameEngineTextureScale.Bilinear(image, 1024, 1024);

        if (filename.Contains(".jpg")) {
            imageData = image.EncodeToJPG();
        }
        else {
            imageData = image.EncodeToPNG();
        }

        System.IO.File.WriteAllBytes(filepath, imageData);
        Debug.Log("GameEngineNewsfeed: Saving downloaded image " + filename + " to " + filepath);

        return image;
    }

    IEnumerator DownloadLandscapeNewsfeedImage(GameEngineNewsfeedFeed feed) {
        GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Fetch");
        Debug.Log("GameEngineNewsfeed: Downloading landscape newsfeed image " + feed.imageUrlLandscape);
        WWW www = new WWW(feed.imageUrlLandscape);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            feed.imageTextureLandscape = DownloadNewsfeedImage(www, feed.imageLocalFileNameLandscape, feed.imageLocalFilePathLandscape);
            imageIsDownloadingLandscape = false;

            if (feed.imageTextureLandscape != null) OnShowNewsfeed();
            else GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object> { { "Reason", "Invalid Image Data" }, });
        }
        else {
            imageIsDownloadingLandscape = false;
            GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object> { { "Reason", www.error }, });
            Debug.Log("GameEngineNewsfeed: Failed to download landscape image " + www.error);
        }
    }

    IEnumerator DownloadPortraitNewsfeedImage(GameEngineNewsfeedFeed feed) {
        GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Fetch");
        Debug.Log("GameEngineNewsfeed: Downloading portrait newsfeed image " + feed.imageUrlPortrait);
        WWW www = new WWW(feed.imageUrlPortrait);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            feed.imageTexturePortrait = DownloadNewsfeedImage(www, feed.imageLocalFileNamePortrait, feed.imageLocalFilePathPortrait);
            imageIsDownloadingPortrait = false;

            if (feed.imageTexturePortrait != null) OnShowNewsfeed();
            else GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object> { { "Reason", "Invalid Image Data" }, });
        }
        else {
            imageIsDownloadingPortrait = false;
            GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object> { { "Reason", www.error }, });
            Debug.Log("GameEngineNewsfeed: Failed to download portrait image " + www.error);
        }
    }

	private void OnAppConfigDownloaded() {
        if (GameEngineAppConfig.Instance.appConfig == null) return;
		feeds = new ArrayList();
        GameEnginePropertyList newsfeedPropertyList = GameEngineAppConfig.Instance.appConfig.GetValueForPath("Newsfeed") as GameEnginePropertyList;
        if (newsfeedPropertyList != null) {
            if (newsfeedPropertyList.getBool("Enabled")) {
                showLocations = newsfeedPropertyList.getString("ShowLocations", showLocations);
                hideLocations = newsfeedPropertyList.getString("HideLocations", hideLocations);
                showEverySeconds = newsfeedPropertyList.getInt("ShowEverySeconds", showEverySeconds);

                showEverySecondsPaid = newsfeedPropertyList.getInt("ShowEverySecondsPaid", showEverySeconds);
                showEverySecondsNoAds = newsfeedPropertyList.getInt("ShowEverySecondsNoAds", showEverySeconds);

                // Read pacing config
                GameEnginePropertyList pacingPropertyList = GameEngineAppConfig.Instance.appConfig.GetValueForPath("Newsfeed/Pacing") as GameEnginePropertyList;
                if (pacingPropertyList != null) {
                    pacingFirstInterstitialAfterMinutes = pacingPropertyList.getInt("FirstNewsfeedAfterMinutes", 0);
                }

                System.Collections.ArrayList feedsPropertyList = newsfeedPropertyList.GetValueForPath("Feeds") as System.Collections.ArrayList;
                foreach (GameEnginePropertyList feedListItem in feedsPropertyList) {
                    if (!feedListItem.getBool("Enabled")) continue;
                    GameEngineNewsfeedFeed feed = new GameEngineNewsfeedFeed();
                    feed.isEnabled = true;
                    feed.name = feedListItem.getString("Name", "Unknown");
                    feed.linkUrl = feedListItem.getString("Link", null);
                    if (feed.linkUrl == null) continue;
                    feed.linkAnalyticsUrl = feedListItem.getString("LinkAnalytics", null);
                    feed.imageLocalFileNameLandscape = feedListItem.getString("ImageLocalFileNameLandscape", null);
                    feed.imageLocalFileNamePortrait = feedListItem.getString("ImageLocalFileNamePortrait", null);

                    // Turn into local file path
                    if (feed.imageLocalFileNameLandscape != null) {
                        string feedFilePathLandscape = System.IO.Path.Combine(Application.persistentDataPath, "Newsfeed");
                        System.IO.Directory.CreateDirectory(feedFilePathLandscape);
                        feedFilePathLandscape = System.IO.Path.Combine(feedFilePathLandscape, feed.imageLocalFileNameLandscape);

                        feed.imageLocalFilePathLandscape = feedFilePathLandscape;
                    }
                    else {
                        feed.imageLocalFilePathLandscape = null;
                    }

                    if (feed.imageLocalFileNamePortrait != null) {
                        string feedFilePathPortrait = System.IO.Path.Combine(Application.persistentDataPath, "Newsfeed");
                        System.IO.Directory.CreateDirectory(feedFilePathPortrait);
                        feedFilePathPortrait = System.IO.Path.Combine(feedFilePathPortrait, feed.imageLocalFileNamePortrait);

                        feed.imageLocalFilePathPortrait = feedFilePathPortrait;
                    }
                    else {
                        feed.imageLocalFilePathPortrait = null;
                    }

                    feed.imageUrlLandscape = feedListItem.getString("ImageURLLandscape", null);
                    feed.imageUrlPortrait = feedListItem.getString("ImageURLPortrait", null);
                    feeds.Add(feed);

                    if (!string.IsNullOrEmpty(feed.imageLocalFilePathLandscape)) {
                        // Check if it's cached
                        if (System.IO.File.Exists(feed.imageLocalFilePathLandscape)) {
                            Debug.Log("GameEngineNewsfeed: Loading cached landscape image from " + feed.imageLocalFilePathLandscape);
                            byte[] cachedImageData = System.IO.File.ReadAllBytes(feed.imageLocalFilePathLandscape);
                            feed.imageTextureLandscape = new Texture2D(4, 4);
                            feed.imageTextureLandscape.LoadImage(cachedImageData);
                            GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Cached");
                        }
                        else {
                            // Fetch latest image from server
                            imageIsDownloadingLandscape = true;
                            StartCoroutine("DownloadLandscapeNewsfeedImage", feed);
                        }
                    }

                    if (!string.IsNullOrEmpty(feed.imageLocalFilePathPortrait)) {
                        // Check if it's cached
                        if (System.IO.File.Exists(feed.imageLocalFilePathPortrait)) {
                            Debug.Log("GameEngineNewsfeed: Loading cached portrait image from " + feed.imageLocalFilePathPortrait);
                            byte[] cachedImageData = System.IO.File.ReadAllBytes(feed.imageLocalFilePathPortrait);
                            feed.imageTexturePortrait = new Texture2D(4, 4);
                            feed.imageTexturePortrait.LoadImage(cachedImageData);
                            GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Cached");
                        }
                        else {
                            // Fetch latest image from server
                            imageIsDownloadingPortrait = true;
                            StartCoroutine("DownloadPortraitNewsfeedImage", feed);
                        }
                    }
                }
            }
        }

		OnShowNewsfeed();
	}

    void ShowNewsfeed(GameEngineNewsfeedFeed feed) {
        isShowing = true;
        GameObject gameEngineNewsFeedMenuGo = GameObject.Instantiate(gameEngineNewsFeedMenuPrefab) as GameObject;

        gameEngineNewsFeedMenu = gameEngineNewsFeedMenuGo.GetComponent<GameEngineNewsfeedMenu>();
        gameEngineNewsFeedMenu.feed = feed;
    }

	public void OnAdStatusChanged() {
		if (GameEngineAds.Instance.adsDisabledPermanently) SetNextShowDate();
	}

    public void SetNextShowDate() {
        if (GameEngineStorage.Instance.appFirstInstallType == GameEngineStorage.InstallType.PAID) {
            nextShowDate = System.DateTime.Now.AddSeconds(showEverySecondsPaid);
        }else if (GameEngineAds.Instance.adsDisabledPermanently) {
            nextShowDate = System.DateTime.Now.AddSeconds(showEverySecondsNoAds);
        }
        else {
            nextShowDate = System.DateTime.Now.AddSeconds(showEverySeconds);
        }
        GameEngineStorage.Instance.plist.setDate("NewsfeedNextShownDate", nextShowDate);
        GameEngineStorage.Instance.Save();
    }

    public void OnCloseNewsfeed() {
        SetNextShowDate();
        isShowing = false;
    }

    public bool ShouldPace() {
        if (pacingFirstInterstitialAfterMinutes > 0) {
            System.DateTime pacingEndTime = GameEngineStorage.Instance.installDate.AddMinutes(pacingFirstInterstitialAfterMinutes);
            if (System.DateTime.Compare(pacingEndTime, System.DateTime.Now) > 0) {
                Debug.Log("GameEngineNewsfeed: Pacing newsfeed, too early");
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Shows a Newsfeed
    /// </summary>
    public void OnShowNewsfeed(string location = null) {
        if (location == null) {
            location = GameEngine.Instance.location;
        }
        if (location == null) return;
        if (isShowing) return;
        if (feeds == null || feeds.Count == 0) return;

        GameEngineNewsfeedFeed feed = feeds[0] as GameEngineNewsfeedFeed;
        if (!feed.isEnabled) return;
        if (Screen.orientation == ScreenOrientation.Unknown) {
            GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Wrong Orientation", new Dictionary<string, object> {
                        { "Orientation", "Unknown" },
                    });
            return;
        };
        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
            if (feed.imageTexturePortrait == null) {
                Debug.Log("GameEngineNewsfeed: No newsfeed image for portrait orientation");
                if (!imageIsDownloadingPortrait) GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Wrong Orientation", new Dictionary<string, object> {
                    { "Orientation", "Portrait" },
                });
                // Don't show if there is no portrait image
                // Don't log an analytics event if we are just waiting for the download to finish
                return;
            }
        }
        if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight || Screen.orientation == ScreenOrientation.Landscape) {
            if (feed.imageTextureLandscape == null) {
                Debug.Log("GameEngineNewsfeed: No newsfeed image for landscape orientation");
                if (!imageIsDownloadingLandscape) GameEngineAnalytics.Instance.LogEvent("Newsfeed Image Wrong Orientation", new Dictionary<string, object> {
                    { "Orientation", "Landscape" },
                });
                // Don't show if there is no landscape image
                // Don't log an analytics event if we are just waiting for the download to finish
                return;
            }
        }

        if (ShouldPace()) return;

        if (System.DateTime.Now > nextShowDate) {
			if (GameEngineMisc.CommaSeparatedStringMatches(hideLocations, location) || GameEngineMisc.CommaSeparatedStringMatches(hideLocations, "All")) return;
			if (GameEngineMisc.CommaSeparatedStringMatches(showLocations, location) || GameEngineMisc.CommaSeparatedStringMatches(showLocations, "All")) ShowNewsfeed(feed);
		}
    }

}
