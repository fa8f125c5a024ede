using UnityEngine;



using System.Xml.Serialization;


#if UNITY_EDITOR
using UnityEditor;
#endif


[System.Serializable]
public class GameEngineBuildConfiguration
{


    [Header("Build Target")]
    public string configurationName = "New configuration";

    public enum ZendatorBuildTarget { Android, Amazon, iOS, MacOS, Windows10, XboxOne}
    public ZendatorBuildTarget buildTarget;

    public string buildDefines;




    [Header("Version")]
    public string gameVersion = "0.0.0";
    public string gameVersionMultiplayerBase = "0.0.0";



    [Header("Metadata")]
    public string appName;
    public string appDisplayName;
    public string appStoreID;
    public string appStoreURL;
    public string bundleID;
    public string bundleVersionCode;

    [Header("AppConfig")]
    public string appConfigBucket;
    public string appConfigVersion;

    [Header("In App Products")]
    public GameEngineInAppProductDefinition[] inAppProducts;

    public string[] leaderboards;
    public string[] achievements;

    [Header("References")]
    public string googleAnalyticsTrackingID;

    public string unityID;

    [Header("Icons")]
    public Texture2D[] iconTextures;


    // More Games
    public bool moreGamesSupported
    {
        get { if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) { return false;}
            return IsMoreGamesSupported; }

        set { IsMoreGamesSupported = value; }
    }

    // In App Purchase
    public bool inAppSupported
    {
        get { return IsInAppSupported; }
        set { IsInAppSupported = value; }
    }

    // Touch Control
    public bool touchSupported
    {
        get { if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) { return false;}
            return IsTouchSupported; }

        set { IsTouchSupported = value; }
    }

    // Mouse Control
    public bool mouseSupported
    {
        get { if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) { return false;}
            return IsMouseSupported; }

        set { IsMouseSupported = value; }
    }

    // Keyboard Control
    public bool keyboardSupported
    {
        get { if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) { return false;}
            return IsKeyboardSupported; }

        set { IsKeyboardSupported = value; }
    }

    // Patch download
    public bool supportsPatchDownload
    {
        get { return IsPatchDownloadSupported; }
        set { IsPatchDownloadSupported = value; }
    }

    // Supports Videoplayback
    public bool videosSupported
    {
        get { if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) { return false;}
            return IsVideoSupported; }
        set { IsVideoSupported = value; }
    }

    // Supports RATING
    public bool ratingSupported
    {
        get { if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) { return false;}
            return IsRatingSupported; }
        set { IsRatingSupported = value; }
    }

    // Supports Leaderboards
    public bool leaderboardsSupported
    {
        get { if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) { return false;}
            return IsLeaderboardSupported; }
        set { IsLeaderboardSupported = value; }
    }

    // Supports Achievements
    public bool achievementsSupported
    {
        get { return IsAchievementSupported; }
        set { IsAchievementSupported = value; }
    }

    // Supports SHARE FEATURE
    public bool isShareSupported
    {
        get { if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) { return false;}
            return IsShareSupported; }
        set { IsShareSupported = value; }
    }

    // Supports Audio Settings
    public bool audioSettingSupported
    {
        get { return IsAudioSettingSupported; }
        set { IsAudioSettingSupported = value; }
    }

    public bool everyplayRecordingSupported
    {
        get { return IsEveryplayRecodingSupported; }
        set { IsEveryplayRecodingSupported = value; }
    }

    [Header("Features")]
    #region features
    [SerializeField] private bool IsMoreGamesSupported;
    [SerializeField] private bool IsInAppSupported;
    [SerializeField] private bool IsTouchSupported;
    [SerializeField] private bool IsMouseSupported;
    [SerializeField] private bool IsKeyboardSupported;
    [SerializeField] private bool IsPatchDownloadSupported = false;
    [SerializeField] private bool IsVideoSupported;
    [SerializeField] private bool IsRatingSupported;
    [SerializeField] private bool IsLeaderboardSupported;
    [SerializeField] private bool IsAchievementSupported;
    [SerializeField] private bool IsShareSupported;
    [SerializeField] private bool IsAudioSettingSupported;
    [SerializeField] private bool IsEveryplayRecodingSupported;
    #endregion


    [HideInInspector] public string android_googleLicenseKey;
    [HideInInspector] public string android_googlePlayServicesId;

    // macos stuff
    [HideInInspector] public string macos_appStoreCategory;
    [HideInInspector] public bool macos_signApplication = false;

    // Xbox one settings
    [HideInInspector] public string xboxone_titleId;
    [HideInInspector] public string xboxone_scId;
    [HideInInspector] public string xboxone_sandboxId;
    [HideInInspector] public string xboxone_presenceId;

    [Header("Game specific")]
    public GameConfiguration gameConfiguration;

    public void Copy(GameEngineBuildConfiguration from)
    {
        configurationName = from.configurationName;
        buildTarget = from.buildTarget;
        buildDefines = from.buildDefines;
        appName = from.appName;
        appDisplayName = from.appDisplayName;
        appStoreID = from.appStoreID;
        appStoreURL = from.appStoreURL;
        bundleID = from.bundleID;
        gameVersion = from.gameVersion;
        gameVersionMultiplayerBase = from.gameVersionMultiplayerBase;
        appConfigBucket = from.appConfigBucket;
        appConfigVersion = from.appConfigVersion;
        googleAnalyticsTrackingID = from.googleAnalyticsTrackingID;
        inAppProducts = from.inAppProducts;
        leaderboards = from.leaderboards;
        achievements = from.achievements;

        // Features
        moreGamesSupported = from.moreGamesSupported;
        inAppSupported = from.inAppSupported;
        touchSupported = from.touchSupported;
        mouseSupported = from.mouseSupported;
        keyboardSupported = from.keyboardSupported;
        supportsPatchDownload = from.supportsPatchDownload;
        videosSupported = from.videosSupported;
        ratingSupported = from.ratingSupported;
        leaderboardsSupported = from.leaderboardsSupported;
        achievementsSupported = from.achievementsSupported;
        isShareSupported = from.isShareSupported;
        audioSettingSupported = from.audioSettingSupported;
        everyplayRecordingSupported = from.everyplayRecordingSupported;
        bundleVersionCode = from.bundleVersionCode;
        unityID = from.unityID;

        // Platform settings
        android_googlePlayServicesId = from.android_googlePlayServicesId;
        macos_appStoreCategory = from.macos_appStoreCategory;
        macos_signApplication = from.macos_signApplication;
        xboxone_titleId = from.xboxone_titleId;
        xboxone_scId = from.xboxone_scId;
        xboxone_sandboxId = from.xboxone_sandboxId;
        xboxone_presenceId = from.xboxone_presenceId;
    }
}
