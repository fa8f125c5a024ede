/*
 * Plays levels and menus through the harness and checks what follows a level: the summary screen,
 * medals and stored stars, unlocks, leaderboard and achievement reports, rating, analytics events,
 * video rewards, dialogs and ad banners or interstitials. Start, Summary and Win give the common
 * setups: Start sets profile progress after a fresh launch but before the scene loads, and Win
 * forces a level into a won state and waits for the summary. Several tests relaunch within one
 * test so that stored profile state carries from one run into the next.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    static PlayerProfile Profile { get { return GameEngineSingleton<PlayerProfile>.Instance; } }
    static GameEngineAds Ads { get { return GameEngineSingleton<GameEngineAds>.Instance; } }
    static MenuManager Manager { get { return World.Find<MenuManager>("MenuManager"); } }
    /// <summary>
    /// The store address that the summary opens when it asks the player to rate the game, checked
    /// against the URLs the app opened.
    /// </summary>
    const string RateLink = "market://details?id=com.company.game&referrer=utm_source%3Dcom.company.game";

    // A fresh launch with progress set up, then the scene.
    static void Start(string scene, Action progress)
    {
        World.Launch();
        progress();
        // The progress is set before the scene loads so the menu or level reads it when it starts.
        // One frame is then run to let the scene update before assertions.
        Engine.LoadScene(scene);
        Engine.Frame(1f / 60f);
    }

    /// <summary>
    /// LabelLevel is only on the summary screen, so its appearance marks the end of the level. The
    /// wait gives up after 5 seconds.
    /// </summary>
    static void Summary() { World.RunUntil(() => World.Label("LabelLevel") != null, 5); }

    static void Win(float timeLeft)
    {
        Game game = World.game;
        game.timeLeft = timeLeft;
        // Setting saved to required is what ends the level as a win. The time is set first because
        // the medal is judged from the time left.
        game.lemmingsSaved = game.lemmingsRequired;
        Summary();
    }

    /// <summary>
    /// GameObject.Find only returns active objects, so a hidden star also gives null, which is read
    /// as "no medal".
    /// </summary>
    static Image Star() { GameObject star = GameObject.Find("Star"); return star == null ? null : star.GetComponent<Image>(); }

    static float Alpha(string button) { return World.Find<Image>(button).color.a; }

    static T Add<T>(string name, GameObject parent) where T : Component
    {
        GameObject child = new GameObject(name, typeof(RectTransform));
        // worldPositionStays is false, so the new child keeps its local layout under the parent
        // rather than its world position.
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }

    [Fact]
    public void WinningShowsWellDoneAwardsGoldUnlocksNextReportsScoresFadesHudAndAsksToRate()
    {
        // The README's input: a blocker on the first lemming turns the others into the goal.
        World.Launch("Menu");
        World.Click("ButtonLevel1");
        // The Blocker is selected first and applied to lemming 0 about two seconds in. The wait
        // for the summary allows 25 seconds for all four to walk in.
        World.Click("ButtonBlocker");
        Engine.Run(2);
        Assert.True(Program.Tap(0));
        World.RunUntil(() => World.Label("LabelLevel") != null, 25);
        Assert.Equal("4 / 4", World.Label("LabelLemmings"));
        Assert.Equal("WELL DONE!", World.Label("LabelText"));
        Assert.Equal("Level 1", World.Label("LabelLevel"));
        Assert.Equal("SCORES", World.Label("LabelScores"));
        Assert.Equal("StarGold", Star().sprite.name);
        Assert.Null(GameObject.Find("ButtonPlus"));
        // Stored stars rank the medal, lower being better: 1 is gold, 2 silver and 3 bronze. A
        // gold win on Level 1 unlocks only Level 2, and the leaderboards report one gold, no
        // silver and no bronze.
        Assert.Equal(1, Profile.GetLevelStars("Level_1"));
        Assert.True(Profile.IsLevelUnlocked("Level_2"));
        Assert.False(Profile.IsLevelUnlocked("Level_3"));
        Assert.Contains("achievement_gold", GamesService.achievements);
        Assert.Equal(new[] { ("leaderboard_gold", 1L), ("leaderboard_silver", 0L), ("leaderboard_bronze", 0L) }, GamesService.scores);
        Assert.Equal(new[] { RateLink }, Application.openedURLs);
        // After the summary appears, the HUD fades out within 3 seconds.
        World.RunUntil(() => World.Find<CanvasGroup>("Hud").alpha <= 0, 3);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void LevelEndsOnTimeUpAnEmptyFieldOrBlockersOnlyWithoutMedalOrUnlockAndScoresThenReturnsToMenu()
    {
        World.Launch("Level_2");
        // Running out of time ends the level with 0 of 3 saved. The scores button reads MENU, and
        // there is no Continue, no star, nothing stored and no unlock.
        World.game.timeLeft = 0;
        Summary();
        Assert.Equal("0 / 3", World.Label("LabelLemmings"));
        Assert.Equal("TIME'S UP!", World.Label("LabelText"));
        Assert.Equal("MENU", World.Label("LabelScores"));
        Assert.Null(GameObject.Find("ButtonContinue"));
        Assert.Null(Star());
        Assert.Equal(0, Profile.GetLevelStars("Level_2"));
        Assert.False(Profile.IsLevelUnlocked("Level_3"));

        World.Launch("Level_2");
        Engine.Run(0.5f);
        Assert.False(World.game.gameEnded);
        // With nothing left to spawn and no lemming on the field, the level ends as INCOMPLETE.
        // Both the spawners' counts and the Game's total are cleared, because both are set to zero
        // here.
        foreach (Spawner spawner in World.game.spawners)
            spawner.lemmingsToSpawn = 0;
        World.game.lemmingsToSpawn = 0;
        Summary();
        Assert.Equal("INCOMPLETE", World.Label("LabelText"));

        World.Launch("Level_2");
        Game game = World.game;
        World.RunUntil(() => game.lemmings.Count == 1, 3);
        ((Spawner)game.spawners[0]).lemmingsToSpawn = 0;
        game.lemmingsToSpawn = 0;
        // A field holding only a Blocker also ends as INCOMPLETE, since the blocker can never
        // reach the goal. After a loss the scores button returns to the Menu without showing
        // leaderboards.
        World.Click("ButtonBlocker");
        Assert.True(Program.Tap(0));
        Assert.Equal(Ability.Blocker, ((Lemming)game.lemmings[0]).ability);
        Summary();
        Assert.Equal("INCOMPLETE", World.Label("LabelText"));
        Assert.True(World.Click("ButtonScores"));
        World.RunUntil(() => Application.loadedLevelName == "Menu", 3);
        Assert.Equal(0, GamesService.leaderboardsShown);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void MedalIsAwardedByTimeButNeverWorseThanTheStoredOneAndAllLevelAchievementsFollow()
    {
        Start("Level_1", () =>
        {
            Profile.SetLevelStars("Level_1", 3);
            for (int i = 2; i <= 4; i++)
                Profile.SetLevelStars("Level_" + i, 1);
        });
        // 50 seconds left earns silver, which is better than the stored bronze (3), so it is
        // stored as 2. With every level now starred, the all-levels achievement follows but the
        // all-gold one does not. Leaderboards count 3 gold (Levels 2 to 4), 1 silver and 0 bronze.
        Win(50);
        Assert.Equal(2, Profile.GetLevelStars("Level_1"));
        Assert.Equal("StarSilver", Star().sprite.name);
        Assert.Contains("achievement_all_levels", GamesService.achievements);
        Assert.DoesNotContain("achievement_all_gold", GamesService.achievements);
        Assert.Equal(new[] { 3L, 1L, 0L }, GamesService.scores.Select(s => s.score));

        World.Launch("Level_1", true);
        // 25 seconds earns no medal, so no star is shown and the stored silver from the run above
        // stays at 2.
        Win(25);
        Assert.Equal(2, Profile.GetLevelStars("Level_1"));
        Assert.Null(Star());

        World.Launch("Level_1", true);
        // 70 seconds earns gold and replaces the stored silver, which makes every level gold and
        // brings the all-gold achievement.
        Win(70);
        Assert.Equal(1, Profile.GetLevelStars("Level_1"));
        Assert.Contains("achievement_all_gold", GamesService.achievements);
    }

    [Fact]
    public void SummaryOnAWinShowsLeaderboardsStartsAnUnpaidRemoveAdsPurchaseAndContinuesToMenu()
    {
        World.Launch("Menu");
        World.Click("ButtonLevel1");
        Win(70);
        Assert.True(World.Click("ButtonScores"));
        // Scores after a win opens the leaderboards once. Remove Ads logs a purchase request and a
        // failed purchase, and ads stay enabled.
        Assert.Equal(1, GamesService.leaderboardsShown);
        Assert.True(World.Click("ButtonRemoveAds"));
        Assert.Contains(UnityEngine.Analytics.Analytics.events, e => e.name == "InApp Purchase Request" && (string)e.data["Product"] == "remove_ads");
        Assert.Contains(UnityEngine.Analytics.Analytics.events, e => e.name == "Purchase Failed" && (string)e.data["product"] == "remove_ads");
        Assert.False(Ads.adsDisabledPermanently);
        Assert.True(World.Click("ButtonContinue"));
        // Continue leads back to the level menu. By then three leaderboard scores are reported and
        // Level 1 is recorded as the last played level.
        World.RunUntil(() => GameObject.Find("MenuLevel") != null, 4);
        Assert.Equal(3, GamesService.scores.Count);
        Assert.Equal("Level_1", Profile.lastPlayedLevel);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void PlusSecWatchesAVideoSoRetryStartsWithMoreTimeAndNoMedalUntilTheMenuStartsAFreshRun()
    {
        World.Launch("Menu");
        World.Click("ButtonLevel1");
        Game first = World.game;
        first.timeLeft = 0;
        Summary();
        Assert.Equal("+30sec", World.Label("LabelWatchVideo"));
        Assert.True(World.Click("ButtonPlus"));
        // The reward is not granted while the video is running: after 1 s the bonus is still 0,
        // and within 2 more seconds it becomes 30. The button then offers +60sec.
        Engine.Run(1);
        Assert.Equal(0, Profile.timeBonus);
        World.RunUntil(() => Profile.timeBonus == 30, 2);
        Assert.Equal("+60sec", World.Label("LabelWatchVideo"));

        // Retry destroys the old Game, which compares equal to null in Unity, and reloads Level 1
        // with 90 + 30 = 120 seconds.
        Assert.True(World.Click("ButtonRetry"));
        World.RunUntil(() => first == null, 3);
        Assert.Equal("Level_1", Application.loadedLevelName);
        Assert.InRange(World.game.timeLeft, 119, 120);
        // Even with 100 seconds left, a bonus run shows WELL DONE! but awards no star and stores
        // nothing.
        Win(100);
        Assert.Equal("WELL DONE!", World.Label("LabelText"));
        Assert.Null(Star());
        Assert.Equal(0, Profile.GetLevelStars("Level_1"));

        World.Click("ButtonContinue");
        World.RunUntil(() => GameObject.Find("MenuLevel") != null, 4);
        // Opening the level from the menu starts a fresh run at the base 90 seconds, without the
        // earlier bonus.
        World.Click("ButtonLevel1");
        Assert.InRange(World.game.timeLeft, 89, 90);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void LevelButtonsTakeTheirLevelFromTheirNameShowStarsDimLockedOnesAndLoadUnlockedOnes()
    {
        Start("Menu", () => { Profile.SetLevelStars("Level_1", 2); Profile.LevelUnlock("Level_1", false); });
        // The label comes from the button's name, "ButtonLevel1" giving "LEVEL\n1". Two stored
        // stars show the silver sprite, and a level with no stars has its star hidden.
        Assert.Equal("LEVEL\n1", World.Label("LabelLevel1"));
        Assert.Equal("StarSilver", GameObject.Find("ButtonLevel1").transform.Find("Star").GetComponent<Image>().sprite.name);
        Assert.False(GameObject.Find("ButtonLevel2").transform.Find("Star").gameObject.activeSelf);
        // Unlocked level buttons show at alpha 1 and locked ones at 0.3. Here Level 2 counts as
        // unlocked while Levels 3 and 4 do not.
        Assert.Equal(1f, Alpha("ButtonLevel1"));
        Assert.Equal(1f, Alpha("ButtonLevel2"));
        Assert.Equal(0.3f, Alpha("ButtonLevel3"));
        Assert.Equal(0.3f, Alpha("ButtonLevel4"));

        // Here clicking locked Level 4 opens no dialog and stays on the menu. In the next test,
        // with Levels 2 and 3 unlocked, it offers videos instead. An unlocked level loads with its
        // own settings, Level 2 needing 3 lemmings.
        World.Click("ButtonLevel4");
        Assert.Empty(Object.FindObjectsOfType<Dialog>());
        Assert.Equal("Menu", Application.loadedLevelName);
        World.Click("ButtonLevel2");
        Assert.Equal("Level_2", Application.loadedLevelName);
        Assert.Equal(3, World.game.lemmingsRequired);
    }

    [Fact]
    public void ALockedLevelOffersVideosAndUnlocksOnceTheRequiredOnesAreWatched()
    {
        Start("Menu", () => { Profile.LevelUnlock("Level_2", true); Profile.LevelUnlock("Level_3", true); });
        World.Click("ButtonLevel4");
        Assert.Equal("UNLOCK LEVEL NOW?", World.Label("LabelHeader"));
        Assert.Equal("Watch 2 Videos", World.Label("LabelButtonRight"));
        // The left button declines the offer, so no video is counted even after 3 seconds.
        World.Click("ButtonLeft");
        Engine.Run(3);
        Assert.Equal(0, Profile.VideoWatchCountForLevel("Level_4"));

        World.Click("ButtonLevel4");
        World.Click("ButtonRight");
        // One video counts toward Level 4 but does not unlock it. The next offer asks for the one
        // video left, and watching it unlocks the level, brightens its button, logs a "Level
        // Unlocked" event and lets the level load.
        World.RunUntil(() => Profile.VideoWatchCountForLevel("Level_4") == 1, 3);
        Assert.False(Profile.IsLevelUnlocked("Level_4"));
        Assert.Equal(0.3f, Alpha("ButtonLevel4"));

        World.Click("ButtonLevel4");
        Assert.Equal("Watch 1 Video", World.Label("LabelButtonRight"));
        World.Click("ButtonRight");
        World.RunUntil(() => Profile.IsLevelUnlocked("Level_4"), 3);
        Assert.Equal(1f, Alpha("ButtonLevel4"));
        Assert.Contains(UnityEngine.Analytics.Analytics.events, e => e.name == "Level Unlocked");
        World.Click("ButtonLevel4");
        Assert.Equal("Level_4", Application.loadedLevelName);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void VideoUnlockIsNotOfferedWhenTheAppConfigDisallowsIt()
    {
        Start("Menu", () =>
        {
            Bucket.Serve("appconfig_v1.android.plist", Bucket.Plist("<key>Game</key><dict><key>AllowLevelUnlock</key><false/></dict>"));
            Profile.LevelUnlock("Level_2", true);
            Profile.LevelUnlock("Level_3", true);
        });
        // Each poll sleeps 5 ms of real time while the wait runs until the config reports it has
        // downloaded. Only then is the disallowing flag in effect, so with it no unlock dialog
        // opens.
        World.RunUntil(() => { System.Threading.Thread.Sleep(5); return GameEngineSingleton<GameEngineAppConfig>.Instance.hasDownloaded; }, 20);
        World.Click("ButtonLevel4");
        Assert.Empty(Object.FindObjectsOfType<Dialog>());
    }

    [Fact]
    public void DialogsShowLabelledButtonsRunCallbacksAfterClosingAndAreUsedOnce()
    {
        World.Launch("Menu");
        GameEngineMenu menuLevel = Manager.CurrentMenu;
        Dialog dialog = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Dialog"))).GetComponent<Dialog>();
        dialog.labelButtonMiddle.text = "OK";
        GameEngineMenu seen = null;
        // The callback records the current menu, so it shows whether the dialog was already closed
        // when the callback ran.
        dialog.onMiddleButton = () => seen = Manager.CurrentMenu;
        Manager.PushMenu(dialog);
        Engine.Frame(1f / 60f);
        // Only the middle button is given a label, and only its panel is shown. While the dialog
        // is on top, the menu below cannot be used.
        Assert.Null(GameObject.Find("PanelButtonLeft"));
        Assert.Null(GameObject.Find("PanelButtonRight"));
        Assert.NotNull(GameObject.Find("PanelButtonMiddle"));
        Assert.False(menuLevel.canvasGroup.interactable);
        Assert.True(World.Click("ButtonMiddle"));
        // The callback saw the level menu as current, so the dialog was popped before its callback
        // ran. The dialog is then destroyed and the menu can be used again.
        Assert.Same(menuLevel, seen);
        Assert.True(dialog == null);
        Assert.True(menuLevel.canvasGroup.interactable);

        dialog = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Dialog"))).GetComponent<Dialog>();
        dialog.labelButtonLeft.text = "Stay";
        // With dontCloseOnButtonClick the callback runs but the dialog stays on top. It is only
        // destroyed after an explicit PopMenu and a frame.
        dialog.dontCloseOnButtonClick = true;
        int calls = 0;
        dialog.onLeftButton = () => calls++;
        Manager.PushMenu(dialog);
        World.Click("ButtonLeft");
        Assert.Equal(1, calls);
        Assert.Same(dialog, Manager.CurrentMenu);
        Manager.PopMenu();
        Engine.Frame(1f / 60f);
        Assert.True(dialog == null);

        DialogImageAndText imageDialog = null;
        // The image dialog is assembled inside Engine.Build so that all its fields are set before
        // it wakes.
        Engine.Build(() =>
        {
            GameObject root = new GameObject("DialogImageAndText", typeof(RectTransform));
            root.AddComponent<CanvasGroup>();
            imageDialog = root.AddComponent<DialogImageAndText>();
            imageDialog.image = Add<Image>("Image", root);
            imageDialog.bigImage = Add<Image>("BigImage", root);
            imageDialog.labelButtonLeft = Add<Text>("LabelLeft", root);
            imageDialog.labelButtonRight = Add<Text>("LabelRight", root);
            Add<Button>("ImageButtonLeft", root).onClick.AddListener(imageDialog.OnLeftButtonClicked);
        });
        imageDialog.labelButtonLeft.text = "Yes";
        imageDialog.onLeftButton = () => seen = Manager.CurrentMenu;
        seen = null;
        Manager.PushMenu(imageDialog);
        // Pushing it shows the small image and hides the big one. Its left button behaves like the
        // prefab dialog's: it closes the dialog, then calls back, then destroys it.
        Assert.NotNull(GameObject.Find("Image"));
        Assert.Null(GameObject.Find("BigImage"));
        Assert.True(World.Click("ImageButtonLeft"));
        Assert.Same(menuLevel, seen);
        Assert.True(imageDialog == null);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void BannerShowsInLevelsHidesWhenForcedOrAdsRemovedAndTheAffectedAreaMakesRoomOnItsSide()
    {
        World.Launch("Level_4");
        // Level_4 shows no banner while Level_1 does. The banner is reported as 1136 by 100 at the
        // origin.
        Assert.False(AdNetwork.bannerVisible);
        World.Launch("Level_1");
        Assert.True(AdNetwork.bannerVisible);
        Rect banner;
        Assert.True(Ads.GetCurrentBannerDimensions(out banner));
        Assert.Equal(new Rect(0, 0, 1136, 100), banner);

        RectTransform area = Add<GameEngineBannerAffectedArea>("Area", GameObject.Find("Canvas")).GetComponent<RectTransform>();
        area.sizeDelta = new Vector2(1136, 1280);
        Engine.Frame(1f / 60f);
        // With the banner at the bottom, the area's bottom edge is raised by 200. When the banner
        // is moved on top and force-hidden, both offsets drop to zero.
        Assert.Equal(new Vector2(0, 200), area.offsetMin);
        Assert.Equal(Vector2.zero, area.offsetMax);
        Ads.bannerOnTop = true;
        Ads.ForceHideBanner(true);
        Assert.False(AdNetwork.bannerVisible);
        Assert.Equal(Vector2.zero, area.offsetMin);
        Ads.ForceHideBanner(false);
        // Once the banner is shown on top, the area gives up 200 at its top edge instead.
        Assert.Equal(new Vector2(0, -200), area.offsetMax);
        Assert.Equal(Vector2.zero, area.offsetMin);

        Object.Destroy(area.gameObject);
        Engine.Frame(1f / 60f);
        // With ads removed permanently, no banner dimensions are reported and a relaunched level
        // shows no banner.
        Ads.adsDisabledPermanently = true;
        Assert.False(Ads.GetCurrentBannerDimensions(out banner));
        World.Launch("Level_1", true);
        Assert.False(AdNetwork.bannerVisible);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void BannerCanvasMovesOnTopAndTheInterstitialBlocksTheMenuUntilClicked()
    {
        World.Launch("Menu");
        GameObject canvas = GameObject.Find("Canvas");
        Transform banner = Add<GameEngineBannerCanvas>("BannerCanvas", canvas).transform;
        Add<Image>("Later", canvas);
        Engine.Run(0.2f);
        // The banner canvas moves itself to the last sibling, drawing above the "Later" image that
        // was added after it.
        Assert.Equal(canvas.transform.childCount - 1, banner.GetSiblingIndex());

        Ads.HideBanner(false);
        CanvasGroup menu = Manager.CurrentMenu.canvasGroup;
        GameObject interstitial = new GameObject("Interstitial", typeof(RectTransform));
        // Creating the interstitial locks the menu, hides the banner, mutes audio and stamps the
        // time of the last interstitial. Clicking it undoes all of these and destroys the object.
        interstitial.AddComponent<Button>().onClick.AddListener(interstitial.AddComponent<GameEngineInterstitialCanvas>().OnClick);
        Assert.False(menu.interactable);
        Assert.False(AdNetwork.bannerVisible);
        Assert.Equal(0f, AudioListener.volume);
        Assert.True((DateTime.Now - Ads.lastInterstitialAd).TotalSeconds < 5);
        Assert.True(World.Click("Interstitial"));
        Assert.True(menu.interactable);
        Assert.True(AdNetwork.bannerVisible);
        Assert.Equal(1f, AudioListener.volume);
        Assert.True(interstitial == null);
        Assert.Empty(Engine.exceptions);
    }
}
