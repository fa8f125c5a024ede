/*
 * Root engine component: Start brings up the engine services in a fixed order and records the
 * screen's size and orientation. Each Update compares these with the current screen and, on a
 * change, refits the camera field of view before raising screenPropertiesChanged. Setting location
 * raises locationChangedEvent, and the rating prompt is guarded by a flag kept in the storage
 * plist.
 */
using UnityEngine;

/// <summary>
/// The engine's root singleton: the active build configuration, the current location, screen
/// change notices (the cameras' field of view follows the screen), the rating prompt, and the
/// start of the engine services.
/// </summary>
public class GameEngine : GameEngineConfiguration<GameEngine>
{
    public static event System.Action<string> locationChangedEvent;
    public static event System.Action screenPropertiesChanged;
    public static bool isQuitting;

    private string _location;
    private int screenWidth;
    private int screenHeight;
    private ScreenOrientation screenOrientation;

    public static new GameEngineBuildConfiguration buildConfiguration
    {
        // Casts to the base type to reach the inherited instance property, which this static one
        // hides under the same name.
        get { return ((GameEngineConfiguration<GameEngine>)GameEngineSingleton<GameEngine>.Instance).buildConfiguration; }
    }

    public string location
    {
        get { return _location; }
        set
        {
            // Stored before the event runs, so listeners that read location see the new value; it
            // is raised even when the value has not changed.
            _location = value;
            if (locationChangedEvent != null)
                locationChangedEvent(value);
        }
    }

    void Start()
    {
        // Storage comes first; AskToRateApp and ResetAskToRateApp read its plist.
        GameEngineSingleton<GameEngineStorage>.Initialize();
        GameEngineSingleton<GameEngineAppConfig>.Initialize();
        GameEngineSingleton<GameEnginePatch>.Initialize();
        GameEngineSingleton<GameEngineInput>.Initialize();
        GameEngineSingleton<GameEngineAudio>.Initialize();
        GameEngineSingleton<GameEngineAds>.Initialize();
        GameEngineSingleton<GameEngineNewsfeed>.Initialize();
        GameEngineSingleton<GameEngineInAppPurchase>.Initialize();
        // The baseline is recorded here, so Update only reacts to later changes.
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        screenOrientation = Screen.orientation;
        GameEngineSingleton<GameEngineCamera>.Instance.UpdateCameraFOV_VerticalMinus();
    }

    void OnLevelWasLoaded(int level)
    {
        GameEngineSingleton<GameEngineCamera>.Instance.UpdateCameraFOV_VerticalMinus();
    }

    void Update()
    {
        // A change in width, height or orientation alone is enough; the baseline is updated first,
        // so one change raises one notice.
        if (Screen.width != screenWidth || Screen.height != screenHeight || Screen.orientation != screenOrientation)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;
            screenOrientation = Screen.orientation;
            GameEngineSingleton<GameEngineCamera>.Instance.UpdateCameraFOV_VerticalMinus();
            if (screenPropertiesChanged != null)
                screenPropertiesChanged();
        }
    }

    void OnApplicationQuit()
    {
        isQuitting = true;
    }

    /// <summary>
    /// Asks once per game version; a version upgrade re-arms it through ResetAskToRateApp.
    /// </summary>
    public void AskToRateApp(bool force)
    {
        if (!buildConfiguration.ratingSupported)
            return;

        GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
        if (!force && plist.getBool("AskedToRateApp", false))
            return;

        // The flag is set and saved before the store opens; force skips the check, but it still
        // sets the flag.
        plist.setBool("AskedToRateApp", true);
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
        Application.OpenURL(MakeAffiliateLink(buildConfiguration.appStoreURL));
    }

    public static void ResetAskToRateApp()
    {
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("AskedToRateApp", false);
    }

    /// <summary>
    /// Tags a store link with this app as its source.
    /// </summary>
    public string MakeAffiliateLink(string url)
    {
        if (string.IsNullOrEmpty(url))
            return url;
        // A URL that already has a "?" gets "&referrer=…", and any other gets "?referrer=…"; %3D
        // is the encoded "=", so the referrer value reads utm_source=bundleID.
        return url + (url.Contains("?") ? "&" : "?") + "referrer=utm_source%3D" + buildConfiguration.bundleID;
    }
}
