using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Events = UnityEngine.Analytics.Analytics;

public class ServiceTests
{
    const string AppConfig = "appconfig_v1.android.plist", PatchFile = "patch_v1.plist";

    class PatchReceiver : MonoBehaviour { public int applied; void ApplyPatch() { applied++; } }

    static GameEngineBuildConfiguration Config { get { return GameEngineBuildSettings.getPrefab().GetActiveConfiguration(); } }
    static GameEngineStorage Storage { get { return GameEngineStorage.Instance; } }
    static GameEngineAppConfig AppCfg { get { return GameEngineAppConfig.Instance; } }
    static string Data(string file) { return Path.Combine(World.dataPath, file); }
    static void Serve(string name, string body) { Bucket.Serve(name, Bucket.Plist(body)); }
    static int Logged(string name) { return Events.events.Count(e => e.name == name); }

    // A launch into Menu; setup runs before any engine object exists (files to serve, build settings).
    static void Start(Action setup = null, bool keepData = false)
    {
        World.Launch(null, keepData);
        if (setup != null)
            setup();
        Engine.LoadScene("Menu");
        Engine.Frame(1f / 60f);
        Engine.Frame(1f / 60f);
    }

    // Frames with real time between them, so local downloads finish even on a busy machine.
    static void Until(Func<bool> condition)
    {
        for (int frame = 0; frame < 600 && !condition(); frame++)
        {
            Engine.Frame(1f / 60f);
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(condition());
    }

    static void Pause() { Storage.gameObject.SendMessage("OnApplicationPause", true); }

    [Fact]
    public void StorageIsSavedEncryptedAndReadBackOnTheNextStart()
    {
        Start(() => Serve(AppConfig, "<key>Pricing</key><dict><key>AppIsFreeOnAppStore</key><true/></dict>"));
        Until(() => AppCfg.hasDownloaded);
        Assert.Equal(1, Storage.plist.getInt("StartCount", 0));
        DateTime installed = Storage.installDate;
        Storage.lastPlayedSeconds = 100;
        Pause();
        Assert.DoesNotContain("plist", File.ReadAllText(Data("gameData.plist")));

        Start(null, keepData: true);
        Assert.Equal(2, Storage.plist.getInt("StartCount", 0));
        Assert.Equal(GameEngineStorage.InstallType.FREE, Storage.appFirstInstallType);
        Assert.InRange((Storage.installDate - installed).TotalSeconds, -1, 1);
        Assert.InRange(Storage.lastPlayedSeconds, 100, 110);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void RatingIsAskedOncePerVersionAndAnUpgradeReArmsIt()
    {
        Start();
        GameEngine.Instance.AskToRateApp(false);
        GameEngine.Instance.AskToRateApp(false);
        Assert.Single(Application.openedURLs);
        Start(null, keepData: true);
        GameEngine.Instance.AskToRateApp(false);
        Assert.Empty(Application.openedURLs);

        Start(() => Config.gameVersion = "1.1.0", keepData: true);
        Assert.Equal("1.1.0", Storage.plist.getString("LastPlayedVersion", null));
        Assert.InRange((DateTime.Now - Storage.installVersionDate).TotalSeconds, 0, 5);
        GameEngine.Instance.AskToRateApp(false);
        Assert.Single(Application.openedURLs);
    }

    [Fact]
    public void ACorruptOrMissingStorageFileStartsEmpty()
    {
        Start();
        foreach (string content in new[] { "garbage", null })
        {
            if (content == null)
                File.Delete(Data("gameData.plist"));
            else
                File.WriteAllText(Data("gameData.plist"), content);
            Start(null, keepData: true);
            Assert.Equal(1, Storage.plist.getInt("StartCount", 0));
            Assert.Empty(Engine.exceptions);
        }
    }

    [Fact]
    public void AppConfigIsDownloadedForThePlatformAndToldToSubscribersLateOnesToo()
    {
        int early = 0, late = 0;
        Start(() =>
        {
            Serve(AppConfig, "<key>Pricing</key><dict><key>AppIsFreeOnAppStore</key><true/></dict>");
            GameEngineAppConfig.appConfigDownloadedEvent += () => early++;
        });
        Until(() => AppCfg.hasDownloaded);
        GameEngineAppConfig.appConfigDownloadedEvent += () => late++;
        Assert.Equal((1, 1), (early, late));
        Assert.True(AppCfg.appConfig.getBool("Pricing/AppIsFreeOnAppStore"));
        Assert.Equal(GameEngineStorage.InstallType.FREE, Storage.appFirstInstallType);
        Assert.Contains(Events.events, e => e.name == "App Install" && (string)e.data["Type"] == "Free");
    }

    [Fact]
    public void AppConfigIsFetchedAtMostHourlyAndAFailureIsLoggedKeepingTheOldOne()
    {
        Start(() => Serve(AppConfig, "<key>Greeting</key><string>hi</string>"));
        Until(() => AppCfg.hasDownloaded);
        Assert.Equal(GameEngineStorage.InstallType.PAID, Storage.appFirstInstallType);
        lock (Bucket.files) Bucket.files.Clear();
        AppCfg.CheckForDownload("Resume");
        Assert.False(AppCfg.isDownloading);

        Storage.plist.setDate("AppConfigLastDownloadDate", DateTime.Now.AddHours(-2));
        AppCfg.CheckForDownload("Resume");
        Until(() => !AppCfg.isDownloading);
        Assert.Single(Events.events, e => e.name == "Appconfig Download" && (string)e.data["Reason"] == "Resume");
        Assert.Equal(1, Logged("Appconfig Failed"));
        Assert.Equal("hi", AppCfg.appConfig.getString("Greeting", null));
        Assert.True(AppCfg.hasDownloaded);
    }

    [Fact]
    public void DownloadedPatchIsCachedEncryptedAndAppliedToObjects()
    {
        PatchReceiver receiver = null;
        Start(() =>
        {
            Serve(PatchFile, "<key>Bonus</key><integer>5</integer>");
            receiver = new GameObject("Receiver").AddComponent<PatchReceiver>();
            UnityEngine.Object.DontDestroyOnLoad(receiver.gameObject);
        });
        Until(() => GameEnginePatch.Instance.hasDownloaded);
        Assert.Equal(5, Patch.Instance.plist.getInt("Bonus", 0));
        Assert.Equal(1, receiver.applied);
        Assert.DoesNotContain("Bonus", File.ReadAllText(Data(PatchFile)));
    }

    [Fact]
    public void CachedPatchLoadsAtStartAndIsOnlyReplacedWhenDownloadsAreSupported()
    {
        Start(() => Serve(PatchFile, "<key>Text</key><string>old</string>"));
        Until(() => GameEnginePatch.Instance.hasDownloaded);

        Start(() => { Serve(PatchFile, "<key>Text</key><string>new</string>"); Config.supportsPatchDownload = false; }, true);
        Assert.Equal("old", GameEnginePatch.Instance.plist.getString("Text", null));
        Assert.True(GameEnginePatch.Instance.hasDownloaded && !GameEnginePatch.Instance.isDownloading);
        System.Threading.Thread.Sleep(200);
        Engine.Run(0.1f);
        Assert.Equal("old", GameEnginePatch.Instance.plist.getString("Text", null));

        Start(() => Serve(PatchFile, "<key>Text</key><string>new</string>"), true);
        Until(() => GameEnginePatch.Instance.hasDownloaded);
        Assert.Equal("new", GameEnginePatch.Instance.plist.getString("Text", null));
    }

    static List<EventHitBuilder> Hits { get { return UnityEngine.Object.FindObjectsOfType<GoogleAnalyticsV4>().Single().hits; } }

    [Fact]
    public void EventsGoToUnityAnalyticsAndGoogleAnalytics()
    {
        Start();
        Assert.Contains(Events.events, e => e.name == "Appconfig Download" && (string)e.data["Reason"] == "App Start");
        Assert.Contains(Hits, h => h.GetEventCategory() == "Appconfig Download" && h.GetEventAction() == "undefined");

        GameEngineAnalytics.Instance.LogEvent("Level", new Dictionary<string, object> { { "Name", "Level_1" } }, "Start", "Level_1", 3);
        Assert.Equal("Level_1", Events.events.Last().data["Name"]);
        EventHitBuilder hit = Hits.Last();
        Assert.Equal(("Level", "Start", "Level_1", 3L), (hit.GetEventCategory(), hit.GetEventAction(), hit.GetEventLabel(), hit.GetEventValue()));

        Engine.LoadScene("Level_1");
        Engine.Frame(1f / 60f);
        Assert.Contains(Hits, h => h.GetEventCategory() == "Play");
    }

    [Fact]
    public void PurchaseEventsAndTransactionsAreSentButTheEditorSendsNoEventsUnlessAllowed()
    {
        Start();
        GameEngineAnalytics analytics = GameEngineAnalytics.Instance;
        Events.events.Clear();
        Hits.Clear();
        analytics.PurchaseSuccess("remove_ads");
        analytics.PurchaseFailed("remove_ads", null, 12);
        analytics.PurchaseSuccess(null);
        Assert.Equal(new[] { "Purchase Success", "Purchase Failed" }, Events.events.Select(e => e.name));
        Assert.Equal("Unknown 12", Events.events[1].data["Reason"] + " " + Events.events[1].data["Errorcode"]);
        Assert.Equal(("remove_ads", "Unknown"), (Hits[0].GetEventAction(), Hits[1].GetEventLabel()));

        Application.isEditor = true;
        analytics.LogEvent("Editor");
        analytics.PurchaseSuccess("remove_ads");
        analytics.TrackTransaction("remove_ads", 1.99m, "EUR", "receipt", "signature");
        Assert.Equal(2, Events.events.Count);
        Assert.Equal(2, Hits.Count);
        Assert.Equal(1.99m, Events.transactions.Single().amount);
        GameEngineDebugSupport.Instance.sendAnalyticsInEditorMode = true;
        analytics.LogEvent("Editor");
        Assert.Equal("Editor", Events.events.Last().name);
        Assert.Equal(3, Hits.Count);
    }

    [Fact]
    public void AnUnpaidPurchaseFailsAndAPaidOneDisablesAdsAndIsCounted()
    {
        Start();
        string failed = null, bought = null;
        GameEngineInAppPurchase.productFailedEvent += p => failed = p;
        GameEngineInAppPurchase.productPurchasedEvent += p => bought = p;
        GameEngineInAppPurchase iap = GameEngineInAppPurchase.Instance;
        Assert.Equal(new[] { "remove_ads" }, iap.availableProductsIdentifiers);
        Assert.Equal("remove_ads", iap.GetProductByIdentifier("remove_ads").title);
        Assert.True(iap.ShouldShowInApps());

        Assert.True(iap.PurchaseProduct(0));
        Assert.Equal(("remove_ads", (string)null), (failed, bought));
        Assert.Contains(Events.events, e => e.name == "Purchase Failed");
        iap.ConsumeProduct("remove_ads");
        Assert.False(GameEngineAds.Instance.adsDisabledPermanently);
        Assert.Equal(0, iap.GetProductPurchaseCount("remove_ads", null));

        GoogleIAB.SetNextPurchaseResponse(0);
        Assert.True(iap.PurchaseProduct("remove_ads"));
        Assert.Equal("remove_ads", bought);
        Assert.True(GameEngineAds.Instance.adsDisabledPermanently);
        Assert.Equal(1, iap.GetProductPurchaseCount("remove_ads", null));
        Assert.Equal("remove_ads", Events.transactions.Single().productId);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void OwnedProductsRegisterConsumablesAreCountedAndConfigCanHideInApps()
    {
        Start(() =>
        {
            Config.inAppProducts = Config.inAppProducts.Append(new GameEngineInAppProductDefinition { identifier = "coins", isConsumable = true }).ToArray();
            Serve(AppConfig, "<key>Pricing</key><dict><key>InAppsDisabled</key><true/></dict>");
        });
        GameEngineInAppPurchase iap = GameEngineInAppPurchase.Instance;
        List<string> consumed = new List<string>();
        GoogleIABManager.consumePurchaseSucceededEvent += p => consumed.Add(p.productId);
        Assert.False(iap.PurchaseProduct("gems"));
        Assert.False(iap.PurchaseProduct(2));

        GoogleIAB.SetNextPurchaseResponse(0);
        iap.PurchaseProduct("coins");
        Assert.Equal(1, iap.GetProductPurchaseCount("coins", null));
        Assert.False(GameEngineAds.Instance.adsDisabledPermanently);
        GoogleIAB.SetNextPurchaseResponse(7);
        iap.PurchaseProduct("remove_ads");
        Assert.Equal(1, iap.GetProductPurchaseCount("remove_ads", null));
        Assert.True(GameEngineAds.Instance.adsDisabledPermanently);
        Assert.Equal(new[] { "coins" }, consumed);

        iap.GetProductByIdentifier("coins").title = null;
        iap.RestorePurchases();
        Assert.Equal("coins", iap.GetProductByIdentifier("coins").title);
        Until(() => AppCfg.hasDownloaded);
        Assert.False(iap.ShouldShowInApps());
    }

    [Fact]
    public void MuteSettingsAreKeptAcrossARestartAndGateTheMusic()
    {
        Start();
        GameEngineAudio.Instance.muteAllAudio = true;
        GameEngineAudio.Instance.muteMusic = true;
        Pause();
        Start(null, keepData: true);
        GameEngineAudio audio = GameEngineAudio.Instance;
        Assert.True(audio.muteAllAudio && audio.muteMusic);
        Assert.Equal(0f, AudioListener.volume);
        audio.muteAllAudio = false;
        audio.PlayBackgroundMusic();
        Assert.False(audio.IsBackgroundMusicPlaying());
        Assert.Equal(1f, AudioListener.volume);
        audio.muteMusic = false;
        audio.PlayBackgroundMusic();
        Assert.True(audio.IsBackgroundMusicPlaying());
    }

    [Fact]
    public void MusicVolumeFadesOverFadeTimeSeconds()
    {
        Start();
        GameEngineAudio audio = GameEngineAudio.Instance;
        audio.SetBackGroundMusicVolume(0.2f);
        audio.SetBackGroundMusicVolume(1f, 2f);
        Engine.Run(1f);
        Assert.Equal(0.6f, audio.audioSourceBackground.volume, 2);
        Engine.Run(0.9f);
        Assert.True(audio.audioSourceBackground.volume < 1f);
        Engine.Run(0.2f);
        Assert.Equal(1f, audio.audioSourceBackground.volume);
        audio.SetBackGroundMusicVolume(0f, 0.5f);
        Engine.Run(0.6f);
        Assert.Equal(0f, audio.audioSourceBackground.volume);
    }

    [Fact]
    public void ClickPlaysAFrameLaterOnTheUISourceAndOneShotsAtTheListener()
    {
        Start();
        GameEngineAudio audio = GameEngineAudio.Instance;
        audio.Click();
        Assert.Empty(audio.audioSourceUI.oneShots);
        Engine.Frame(1f / 60f);
        Assert.Equal(new[] { audio.clickSound }, audio.audioSourceUI.oneShots);
        audio.Click(true);
        AudioClip cheer = AudioClip.Create("Cheer");
        audio.PlayOneShot(cheer);
        Assert.Equal(new[] { audio.clickSound, cheer }, AudioSource.clipsPlayedAtPoint);
    }

    static string Newsfeed(string show, string hide, int firstAfterMinutes = 0)
    {
        return "<key>Newsfeed</key><dict><key>Enabled</key><true/><key>ShowLocations</key><string>" + show + "</string><key>HideLocations</key><string>" + hide
            + "</string><key>ShowEverySeconds</key><integer>600</integer><key>CloseButtonDelay</key><integer>1000</integer><key>CloseButtonPosition</key><string>Right</string>"
            + "<key>Pacing</key><dict><key>FirstNewsfeedAfterMinutes</key><integer>" + firstAfterMinutes + "</integer></dict><key>Feeds</key><array><dict><key>Enabled</key><true/>"
            + "<key>Name</key><string>Promo</string><key>Link</key><string>https://example.com/app</string><key>ImageLocalFileNameLandscape</key><string>promo.png</string>"
            + "<key>ImageURLLandscape</key><string>https://game-config.s3.amazonaws.com/promo.png</string></dict></array></dict>";
    }

    static void StartWithNewsfeed(string show, string hide, int firstAfterMinutes = 0, bool keepData = false)
    {
        Start(() => { Serve(AppConfig, Newsfeed(show, hide, firstAfterMinutes)); Bucket.Serve("promo.png", new Texture2D(64, 32).EncodeToPNG()); }, keepData);
        Until(() => AppCfg.hasDownloaded && !GameEngineNewsfeed.Instance.imageIsDownloadingLandscape);
    }

    static GameEngineNewsfeedMenu Shown { get { return UnityEngine.Object.FindObjectsOfType<GameEngineNewsfeedMenu>().SingleOrDefault(); } }

    [Fact]
    public void NewsfeedImageIsDownloadedScaledCachedAndShownOnTheMenu()
    {
        StartWithNewsfeed("MenuLevel", "");
        GameEngineNewsfeedMenu menu = Shown;
        Assert.Equal(1024, menu.feed.imageTextureLandscape.width);
        Texture2D cached = new Texture2D(1, 1);
        Assert.True(cached.LoadImage(File.ReadAllBytes(Data("Newsfeed/promo.png"))));
        Assert.Equal((1024, 1024), (cached.width, cached.height));

        Button close = World.Find<Button>("CloseRightLandscape");
        Engine.Run(0.9f);
        Assert.False(close.interactable);
        Engine.Run(0.6f);
        Assert.True(close.interactable);
        Assert.InRange(close.GetComponent<CanvasGroup>().alpha, 0.3f, 0.7f);
        Engine.Run(0.6f);
        Assert.Equal(1f, close.GetComponent<CanvasGroup>().alpha);

        Assert.True(World.Click("NewsfeedImage"));
        Assert.Equal("https://example.com/app?referrer=utm_source%3Dcom.company.game", Application.openedURLs.Single());
        Assert.True(World.Click("CloseRightLandscape"));
        Engine.Run(0.6f);
        Assert.Null(Shown);
        Assert.InRange((Storage.plist.getDate("NewsfeedNextShownDate", DateTime.MinValue) - DateTime.Now).TotalSeconds, 590, 600);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void NewsfeedShowsOnlyAtItsLocationsAfterPacingAndTheInterval()
    {
        StartWithNewsfeed("All", "MenuLevel");
        Assert.Null(Shown);
        GameEngine.Instance.location = "Game";
        Assert.NotNull(Shown);
        Engine.Run(1.1f);
        World.Click("CloseRightLandscape");
        Engine.Run(0.6f);
        GameEngine.Instance.location = "Game";
        Assert.Null(Shown);

        Storage.plist.setDate("NewsfeedNextShownDate", DateTime.Now.AddSeconds(-1));
        Storage.Save();
        StartWithNewsfeed("All", "", 10, keepData: true);
        Assert.Equal((1, 0), (Logged("Newsfeed Image Cached"), Logged("Newsfeed Image Fetch")));
        Assert.Null(Shown);
        StartWithNewsfeed("All", "", 0, keepData: true);
        Assert.NotNull(Shown);
        Assert.Empty(Engine.exceptions);
    }
}
