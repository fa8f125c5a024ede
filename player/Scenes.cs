/*
 * Builds in code the assets and scenes a Unity project would keep in its editor, so the player can
 * run without them. Register makes three blank star sprites, then passes Engine.Build a callback
 * that registers the build settings, engine service prefabs and gameplay prefabs under resource
 * names. It then registers a builder for Menu and for each of Level_1 to Level_4. The prefab and
 * sprite fields are static and filled during Register, and the scene builders read them, so a
 * scene must not be built before that callback has run. Each level builder sets up the camera and
 * event system through Common, then the game, HUD and menus, then that level's geometry from Box
 * and the piece helpers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What Unity's editor would hold, built in code: the build settings asset, the prefabs that the
/// code loads or instantiates, and the scenes Menu and Level_1 to Level_4. Art is blank.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer of every object made by ExplodableObject; ElevatorObject turns it into a mask, 1
    /// &lt;&lt; 9 = 512, so both must keep using this constant.
    /// </summary>
    public const int LayerExplodable = 9;

    /// <summary>
    /// Filled inside the Build callback and read later by the prefab and scene builders: Lemming
    /// and Bomb copy prefabExplosion, SpawnerObject copies prefabLemming, ButtonLevel gets
    /// prefabDialog and GroundPlane gets prefabImpact.
    /// </summary>
    static GameObject prefabLemming, prefabExplosion, prefabImpact, prefabDialog;
    /// <summary>
    /// Created before Build and shared by the menu's level buttons, the HUD's running star and the
    /// summary menu.
    /// </summary>
    static Sprite spriteGold, spriteSilver, spriteBronze;

    public static void Register()
    {
        // Lemmings on the same layer ignore each other, so they walk through one another and only
        // collide with the level.
        Physics.IgnoreLayerCollision((int)Defs.Layers.Lemming, (int)Defs.Layers.Lemming);
        spriteGold = Blank("StarGold");
        spriteSilver = Blank("StarSilver");
        spriteBronze = Blank("StarBronze");
        // Order inside the callback matters: Explosion is created before Lemming, because
        // LemmingPrefab and the BombPrefab it calls copy prefabExplosion into their components,
        // which would otherwise get null.
        Engine.Build(() =>
        {
            Engine.RegisterResource("GameEngineBuildSettings", BuildSettings());
            Engine.RegisterResource("Prefabs/GameEngineAudio", AudioPrefab());
            Engine.RegisterResource("Prefabs/GameEngineAnalytics", AnalyticsPrefab());
            Engine.RegisterResource("GameEngineNewsfeed", NewsfeedPrefab());
            GameObject debug = new GameObject("GameEngineDebugSupport");
            debug.AddComponent<GameEngineDebugSupport>().limitFPSInEditor = 60;
            Engine.RegisterResource("GameEngineDebugSupport", debug);
            prefabExplosion = Prefab(new GameObject("Explosion"));
            prefabImpact = Prefab(new GameObject("GroundImpact"));
            prefabDialog = Prefab(DialogPrefab());
            prefabLemming = Prefab(LemmingPrefab());
        });
        Engine.RegisterScene("Menu", Menu);
        for (int i = 1; i <= 4; i++)
        {
            // A fresh copy for each pass; the for loop's i is one variable shared by every lambda,
            // so capturing it would leave each scene calling Level(5), which is past the end of
            // the setup table.
            int level = i;
            Engine.RegisterScene("Level_" + level, () => Level(level));
        }
    }

    /// <summary>
    /// Registers the object under "Prefabs/" plus its current name, so the name given at creation
    /// fixes the resource key; it returns the same object so calls can be chained.
    /// </summary>
    static GameObject Prefab(GameObject gameObject)
    {
        Engine.RegisterResource("Prefabs/" + gameObject.name, gameObject);
        return gameObject;
    }

    /// <summary>
    /// A 1x1 texture cut in full with a centred pivot; the name is the only thing that tells the
    /// three stars apart.
    /// </summary>
    static Sprite Blank(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// One configuration in the list, and the active name is set to that configuration's name; the
    /// feature flags are all switched on, along with the in-app product, leaderboards and
    /// achievements they refer to.
    /// </summary>
    static GameObject BuildSettings()
    {
        GameEngineBuildConfiguration config = new GameEngineBuildConfiguration
        {
            configurationName = "Android",
            buildTarget = GameEngineBuildConfiguration.ZendatorBuildTarget.Android,
            gameVersion = "1.0.0",
            appName = "Game",
            bundleID = "com.company.game",
            appStoreURL = "market://details?id=com.company.game",
            appConfigBucket = "game-config",
            appConfigVersion = "1",
            googleAnalyticsTrackingID = "UA-0000000-1",
            inAppProducts = new[] { new GameEngineInAppProductDefinition { identifier = "remove_ads", disablesAds = true } },
            leaderboards = new[] { "leaderboard_gold", "leaderboard_silver", "leaderboard_bronze" },
            achievements = new[] { "achievement_gold", "achievement_blocker", "achievement_nuke", "achievement_all_gold", "achievement_all_levels" },
            inAppSupported = true,
            touchSupported = true,
            supportsPatchDownload = true,
            videosSupported = true,
            ratingSupported = true,
            leaderboardsSupported = true,
            achievementsSupported = true,
            audioSettingSupported = true,
        };
        GameObject gameObject = new GameObject("GameEngineBuildSettings");
        GameEngineBuildSettings settings = gameObject.AddComponent<GameEngineBuildSettings>();
        settings.activeConfigurationName = "Android";
        settings.configurations = new System.Collections.Generic.List<GameEngineBuildConfiguration> { config };
        return gameObject;
    }

    static GameObject AudioPrefab()
    {
        GameObject gameObject = new GameObject("GameEngineAudio");
        GameEngineAudio audio = gameObject.AddComponent<GameEngineAudio>();
        audio.clickSound = AudioClip.Create("Click", 0.1f);
        // Background music goes on its own child source, looping a 120 s clip; the UI source gets
        // no clip here.
        audio.audioSourceBackground = Child("Music", gameObject.transform).AddComponent<AudioSource>();
        audio.audioSourceBackground.clip = AudioClip.Create("Music", 120f);
        audio.audioSourceBackground.loop = true;
        audio.audioSourceUI = Child("UI", gameObject.transform).AddComponent<AudioSource>();
        return gameObject;
    }

    static GameObject AnalyticsPrefab()
    {
        GameObject gameObject = new GameObject("GameEngineAnalytics");
        // The GoogleAnalyticsV4 object is registered as a prefab of its own, and the analytics
        // component keeps a reference to its component rather than to the object.
        gameObject.AddComponent<GameEngineAnalytics>().googleAnalyticsPrefab = Prefab(new GameObject("GoogleAnalyticsV4")).AddComponent<GoogleAnalyticsV4>();
        return gameObject;
    }

    static GameObject NewsfeedPrefab()
    {
        // The newsfeed menu is built first and registered as a prefab, and the GameEngineNewsfeed
        // object only holds a reference to it.
        GameObject menu = UI("GameEngineNewsfeedMenu", null);
        menu.AddComponent<AudioSource>().clip = AudioClip.Create("NewsfeedClick", 0.2f);
        GameEngineNewsfeedMenu newsfeedMenu = menu.AddComponent<GameEngineNewsfeedMenu>();
        Button image = ButtonObject("NewsfeedImage", menu.transform, newsfeedMenu.OnImageClicked);
        newsfeedMenu.newsFeedImage = image.GetComponent<Image>();
        newsfeedMenu.imageHeaderLandscape = Img("HeaderLandscape", menu.transform);
        newsfeedMenu.imageHeaderPortrait = Img("HeaderPortrait", menu.transform);
        Button[] close = new Button[4];
        // The order of these names decides the index that each button and canvas group is assigned
        // to below: 0 left landscape, 1 right landscape, 2 left portrait, 3 right portrait.
        string[] names = { "CloseLeftLandscape", "CloseRightLandscape", "CloseLeftPortrait", "CloseRightPortrait" };
        for (int i = 0; i < 4; i++)
        {
            close[i] = ButtonObject(names[i], menu.transform, newsfeedMenu.OnCloseClicked);
            close[i].gameObject.AddComponent<CanvasGroup>();
        }
        newsfeedMenu.buttonCloseButtonLeftLandscape = close[0];
        newsfeedMenu.buttonCloseButtonRightLandscape = close[1];
        newsfeedMenu.buttonCloseButtonLeftPortrait = close[2];
        newsfeedMenu.buttonCloseButtonRightPortrait = close[3];
        newsfeedMenu.canvasGroupCloseButtonLeftLandscape = close[0].GetComponent<CanvasGroup>();
        newsfeedMenu.canvasGroupCloseButtonRightLandscape = close[1].GetComponent<CanvasGroup>();
        newsfeedMenu.canvasGroupCloseButtonLeftPortrait = close[2].GetComponent<CanvasGroup>();
        newsfeedMenu.canvasGroupCloseButtonRightPortrait = close[3].GetComponent<CanvasGroup>();
        // The single close button and canvas group start as the left landscape pair, index 0.
        newsfeedMenu.canvasGroupCloseButton = newsfeedMenu.canvasGroupCloseButtonLeftLandscape;
        newsfeedMenu.buttonCloseButton = close[0];
        Prefab(menu);

        GameObject gameObject = new GameObject("GameEngineNewsfeed");
        gameObject.AddComponent<GameEngineNewsfeed>().gameEngineNewsFeedMenuPrefab = menu;
        return gameObject;
    }

    static GameObject DialogPrefab()
    {
        // Each button sits inside its own panel, and each button label is a child of that button's
        // Image, so hiding a panel hides its button and label with it.
        GameObject gameObject = UI("Dialog", null);
        gameObject.AddComponent<CanvasGroup>();
        Dialog dialog = gameObject.AddComponent<Dialog>();
        dialog.labelHeader = Label("LabelHeader", gameObject.transform);
        dialog.labelTitle = Label("LabelTitle", gameObject.transform);
        dialog.labelText = Label("LabelText", gameObject.transform);
        dialog.panelButtonLeft = UI("PanelButtonLeft", gameObject.transform);
        dialog.panelButtonRight = UI("PanelButtonRight", gameObject.transform);
        dialog.panelButtonMiddle = UI("PanelButtonMiddle", gameObject.transform);
        dialog.buttonImageLeft = ButtonObject("ButtonLeft", dialog.panelButtonLeft.transform, dialog.OnLeftButtonClicked).GetComponent<Image>();
        dialog.buttonImageRight = ButtonObject("ButtonRight", dialog.panelButtonRight.transform, dialog.OnRightButtonClicked).GetComponent<Image>();
        dialog.buttonImageMiddle = ButtonObject("ButtonMiddle", dialog.panelButtonMiddle.transform, dialog.OnMiddleButtonClicked).GetComponent<Image>();
        dialog.labelButtonLeft = Label("LabelButtonLeft", dialog.buttonImageLeft.transform);
        dialog.labelButtonRight = Label("LabelButtonRight", dialog.buttonImageRight.transform);
        dialog.labelButtonMiddle = Label("LabelButtonMiddle", dialog.buttonImageMiddle.transform);
        return gameObject;
    }

    static GameObject LemmingPrefab()
    {
        // Tag and layer are set at creation; the layer is the one Register told to ignore
        // collisions with itself.
        GameObject gameObject = new GameObject("Lemming") { tag = "Lemming", layer = (int)Defs.Layers.Lemming };
        Lemming lemming = gameObject.AddComponent<Lemming>();
        lemming.body = gameObject.AddComponent<Rigidbody>();
        BoxCollider box = gameObject.AddComponent<BoxCollider>();
        // The box is 0.5 high and centred 0.25 up, so its bottom lies at the object's origin: 0.25
        // − 0.25 = 0, which puts the feet at the transform position.
        box.size = new Vector3(0.3f, 0.5f, 0.3f);
        box.center = new Vector3(0, 0.25f, 0);
        lemming.collider = box;
        lemming.animator = gameObject.AddComponent<Animator>();
        lemming.animator.AddState("Walk");
        // Throw is the only state here given a behaviour, a BombThrowBehaviour, and it names Walk
        // among its arguments.
        lemming.animator.AddState("Throw", 1f, 0, "Walk", new BombThrowBehaviour());
        lemming.hand = Child("Hand", gameObject.transform).transform;
        // The hand sits 0.2 in front and 0.35 up, inside the 0.5 high collider.
        lemming.hand.localPosition = new Vector3(0.2f, 0.35f, 0);
        lemming.prefabExplosion = prefabExplosion;
        lemming.prefabBomb = Prefab(BombPrefab());
        lemming.prefabBridge = Prefab(BridgePrefab());

        // The body's colours: parts 0 to 3 of the atlas, each moved to a colour row.
        Mesh mesh = new Mesh();
        mesh.uv = new[] { new Vector2(0.1f, 0.9f), new Vector2(0.3f, 0.9f), new Vector2(0.5f, 0.9f), new Vector2(0.7f, 0.9f) };
        GameEngineAnimatedCharacterMeshUVColorizer colorizer = gameObject.AddComponent<GameEngineAnimatedCharacterMeshUVColorizer>();
        colorizer.meshRenderer = Child("Body", gameObject.transform).AddComponent<SkinnedMeshRenderer>();
        colorizer.meshRenderer.sharedMesh = mesh;
        colorizer.colorize = true;
        // One entry for each of the four UVs above, in the same order.
        colorizer.colorizeParts = new[] { 1, 2, 3, 1 };
        return gameObject;
    }

    static GameObject BombPrefab()
    {
        GameObject gameObject = new GameObject("Bomb");
        Bomb bomb = gameObject.AddComponent<Bomb>();
        bomb.body = gameObject.AddComponent<Rigidbody>();
        BoxCollider box = gameObject.AddComponent<BoxCollider>();
        // A 0.15 cube whose fuse clip lasts 3 s; the explosion clip is created without a length.
        box.size = new Vector3(0.15f, 0.15f, 0.15f);
        bomb.collider = box;
        bomb.audioSource = gameObject.AddComponent<AudioSource>();
        bomb.audioSource.clip = AudioClip.Create("Fuse", 3f);
        bomb.prefabExplosion = prefabExplosion;
        bomb.clipExplosion = AudioClip.Create("Explosion");
        return gameObject;
    }

    static GameObject BridgePrefab()
    {
        GameObject gameObject = new GameObject("BridgePiece");
        Bridge bridge = gameObject.AddComponent<Bridge>();
        // Both colliders are BoxColliders, so the Bridge keeps each one in its own field: a thin
        // solid plank, 3.6 by 0.1, and a trigger of the same width reaching 1.2 high.
        bridge.colliderBox = gameObject.AddComponent<BoxCollider>();
        bridge.colliderBox.size = new Vector3(3.6f, 0.1f, 1f);
        BoxCollider trigger = gameObject.AddComponent<BoxCollider>();
        trigger.size = new Vector3(3.6f, 1.2f, 1f);
        trigger.isTrigger = true;
        bridge.colliderTrigger = trigger;
        return gameObject;
    }

    // ---- scenes ----

    static void Common(Vector3 camera, bool animated)
    {
        // The tag is what marks this camera as the scene's main camera.
        GameObject main = new GameObject("Main Camera") { tag = "MainCamera" };
        main.transform.position = camera;
        main.AddComponent<Camera>();
        main.AddComponent<AudioListener>();
        main.AddComponent<GameEngineAudioSetAudioListener>();
        // Only level scenes pass true: this gives the camera an Animator with the level end,
        // vignetting and nuke states, while the menu camera has none.
        if (animated)
        {
            Animator animator = main.AddComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("LevelEnd");
            animator.AddState("Default", 1f, 1);
            animator.AddState("SingleVignetting", 0.5f, 1, "Default");
            animator.AddState("Vignetting", 1f, 1);
            animator.AddState("None", 1f, 2);
            animator.AddState("Nuke", 2f, 2, "None");
        }
        // Each scene makes its own EventSystem; Program's click command builds its pointer event
        // from EventSystem.current.
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    static void Menu()
    {
        Common(new Vector3(0, 0, -10), false);
        MenuManager menuManager = new GameObject("MenuManager").AddComponent<MenuManager>();
        GameObject canvas = UI("Canvas", null);
        GameObject menuObject = UI("MenuLevel", canvas.transform);
        menuObject.AddComponent<CanvasGroup>();
        MenuGameMode menuLevel = menuObject.AddComponent<MenuGameMode>();
        menuManager.startMenu = menuLevel;
        for (int i = 1; i <= 4; i++)
        {
            // Four level buttons, each wired to its ButtonLevel and given the three star sprites
            // and the dialog prefab; level 4 asks for 2 videos, levels 1 to 3 ask for 1.
            GameObject buttonObject = UI("ButtonLevel" + i, menuObject.transform);
            buttonObject.AddComponent<Image>();
            ButtonLevel buttonLevel = buttonObject.AddComponent<ButtonLevel>();
            buttonObject.AddComponent<Button>().onClick.AddListener(buttonLevel.OnClicked);
            buttonLevel.labelReadableName = Label("LabelLevel" + i, buttonObject.transform);
            buttonLevel.star = Img("Star", buttonObject.transform);
            buttonLevel.spriteStarGold = spriteGold;
            buttonLevel.spriteStarSilver = spriteSilver;
            buttonLevel.spriteStarBronze = spriteBronze;
            buttonLevel.prefabDialog = prefabDialog.GetComponent<Dialog>();
            buttonLevel.requiredVideos = i == 4 ? 2 : 1;
            buttonLevel.menuLevel = menuLevel;
        }
    }

    /// <summary>
    /// Fields left out of an initializer stay 0, so any ability not listed for a level has no uses
    /// there.
    /// </summary>
    class LevelSetup
    {
        public float timeLeft, gold, silver, bronze;
        public int blocker, bridge, explode, bomb, jump, rush;
    }

    static void Level(int level)
    {
        Common(new Vector3(0, 2, -10), true);
        Game game = new GameObject("Game").AddComponent<Game>();
        // Row level − 1 of this table: Level(2) takes row 1, which gives 120 s, star times
        // 80/60/30, one blocker, two bridges, two explodes, one bomb, and no jump or rush. A level
        // outside 1 to 4 throws, which is why Register only adds Level_1 to Level_4.
        LevelSetup setup = new[]
        {
            new LevelSetup { timeLeft = 90, gold = 60, silver = 40, bronze = 20, blocker = 1 },
            new LevelSetup { timeLeft = 120, gold = 80, silver = 60, bronze = 30, blocker = 1, bridge = 2, explode = 2, bomb = 1 },
            new LevelSetup { timeLeft = 120, gold = 80, silver = 60, bronze = 30, blocker = 1, jump = 2, rush = 2, explode = 1 },
            new LevelSetup { timeLeft = 120, gold = 90, silver = 60, bronze = 30, blocker = 1, bridge = 1, explode = 1 },
        }[level - 1];
        game.timeLeft = setup.timeLeft;
        game.timeGold = setup.gold;
        game.timeSilver = setup.silver;
        game.timeBronze = setup.bronze;
        game.abilityBlocker = setup.blocker;
        game.abilityBridge = setup.bridge;
        game.abilityExplode = setup.explode;
        game.abilityBomb = setup.bomb;
        game.abilityJump = setup.jump;
        game.abilityRush = setup.rush;
        // The blocker hint is only switched on for level 1, the one level that also builds the
        // Hint object below.
        game.hintAbilityBlocker = level == 1;

        Global global = new GameObject("Global").AddComponent<Global>();
        global.audioClipHeartBeat = AudioClip.Create("HeartBeat");
        global.audioClipCheer = AudioClip.Create("Cheer");
        global.menuManager = new GameObject("MenuManager").AddComponent<MenuManager>();
        GameObject canvas = UI("Canvas", null);
        Hud hud = HudObject(canvas.transform, game);
        global.hud = hud;
        global.abilityPanel = hud.abilityPanel;
        global.menuSummary = SummaryMenu(canvas.transform);
        GameObject pause = UI("MenuPause", canvas.transform);
        pause.AddComponent<CanvasGroup>();
        global.menuPause = pause.AddComponent<MenuPause>();
        ButtonObject("ButtonResume", pause.transform, global.menuPause.OnResumeClicked);
        // The HUD is built active so its children exist and are wired, then switched off before
        // the level starts.
        hud.gameObject.SetActive(false);

        // A 40-wide trigger at y = −4, below every floor in the four levels, so a lemming that
        // falls off anywhere reaches it.
        GameObject ground = Box("GroundPlane", 0, -4, 40, 1);
        ground.GetComponent<BoxCollider>().isTrigger = true;
        GroundPlane groundPlane = ground.AddComponent<GroundPlane>();
        groundPlane.groundImpactPrefab = prefabImpact.transform;
        groundPlane.audioClip = AudioClip.Create("Impact");

        if (level == 1)
        {
            // The floor spans x −7 to 7 with its top at y = 0; the left wall closes off the end
            // beyond the goal.
            Box("Floor", 0, -0.25f, 14, 0.5f);
            Box("WallLeft", -7.25f, 1, 0.5f, 2.5f);
            Spawner spawner = SpawnerObject(0, 1.5f, 6);
            // The spawner starts paused; the Hint object keeps it in spawnerToUnPause, along with
            // the HUD's Blocker button, which it finds by ability rather than by index.
            spawner.paused = true;
            GoalObject(-5.5f, 0.5f, 4);
            HintAbilityButton hint = new GameObject("Hint").AddComponent<HintAbilityButton>();
            hint.button = Array.Find(hud.abilityPanel.abilityButtons, b => b.ability == Ability.Blocker);
            hint.spawnerToUnPause = spawner;
            GameObject title = UI("LevelTitle", canvas.transform);
            title.AddComponent<Animator>().AddState("Show");
            Label("LabelTitle", title.transform, "LEVEL 1");
            title.AddComponent<HideCanvas>().canvasGroup = title.AddComponent<CanvasGroup>();
        }
        else if (level == 2)
        {
            // The left floor ends at x = −1 and the right one starts at x = 2, leaving a gap 3
            // wide that a 3.6-wide bridge piece is longer than.
            Box("FloorLeft", -4.5f, -0.25f, 7, 0.5f);
            Box("FloorRight", 5, -0.25f, 6, 0.5f);
            Box("WallLeft", -8.25f, 1, 0.5f, 2.5f);
            Box("WallRight", 8.25f, 1, 0.5f, 2.5f);
            ExplodableObject("ExplodableWall", 4.5f, 0.75f, 0, new Vector3(0.5f, 1.5f, 1));
            SpawnerObject(-7, 1.5f, 5);
            GoalObject(7, 0.5f, 3);
        }
        else if (level == 3)
        {
            // The low floor spans −8 to 0 with its top at y = 0, and the high floor spans 2 to 8
            // with its top at 3. The 2-wide elevator at x = 1 fills the gap between them; its top
            // goes from −0.75 + 0.25 = −0.5 up to 2.75 + 0.25 = 3, level with the high floor.
            Box("FloorLow", -4, -0.25f, 8, 0.5f);
            Box("Step", -4, 0.2f, 0.3f, 0.4f);
            Box("WallLeft", -8.25f, 1, 0.5f, 2.5f);
            Box("FloorHigh", 5, 2.75f, 6, 0.5f);
            Box("WallRight", 8.25f, 4, 0.5f, 2.5f);
            // The conveyor belt only gets a new material; it has no collider or position of its
            // own here.
            Material belt = new Material();
            new GameObject("ConveyorBelt").AddComponent<ConveyorBelt>().beltMaterial = belt;
            ElevatorObject("Elevator", 1, -0.75f, 2.75f, 3f);
            // The crate stands on the elevator's path, and the elevator has destroyExplodables set
            // and a mask that covers this layer.
            ExplodableObject("Crate", 1, 1.5f, 0.8f, Vector3.one);
            SpawnerObject(-7, 1.5f, 3);
            GoalObject(7, 3.5f, 1);
        }
        else
        {
            // The Cube mesh is a unit cube, so the scale makes the ledge span x −7 to −3 with its
            // top at 3.75 + 0.25 = 4.
            GameObject ledge = new GameObject("Ledge");
            ledge.transform.position = new Vector3(-5, 3.75f, 0);
            ledge.transform.localScale = new Vector3(4, 0.5f, 1);
            ledge.AddComponent<MeshCollider>().sharedMesh = Cube();
            ledge.AddComponent<PlatformCollision>();
            // Spans x −3 to −1 with its top at 4, level with the ledge, and goes down to a top of
            // −0.25 + 0.25 = 0, level with the floor that starts at x = −1; the speed passed is
            // negative while the destination lies below.
            ElevatorObject("ElevatorDown", -2, 3.75f, -0.25f, -1.5f);
            ExplodableObject("Crate", -2, 2, 0.8f, Vector3.one);
            Box("Floor", 3.5f, -0.25f, 9, 0.5f);
            Box("WallLeft", -7.25f, 4.5f, 0.5f, 2);
            Box("WallRight", 8.25f, 1, 0.5f, 2.5f);
            SpawnerObject(-6, 5, 3);
            GoalObject(6, 0.5f, 1);
        }
    }

    static Hud HudObject(Transform canvas, Game game)
    {
        // The HUD's Animator gets an idle, a pause and a resume state, and the running star gets
        // its own bump and done states.
        GameObject gameObject = UI("Hud", canvas);
        gameObject.AddComponent<CanvasGroup>();
        Animator animator = gameObject.AddComponent<Animator>();
        animator.AddState("HudIdle");
        animator.AddState("HudPause", 0.3f);
        animator.AddState("HudResume", 0.3f, 0, "HudIdle");
        Hud hud = gameObject.AddComponent<Hud>();
        hud.labelTime = Label("LabelTime", gameObject.transform);
        hud.imageStarRunning = Img("StarRunning", gameObject.transform);
        hud.imageStarRunning.sprite = spriteGold;
        Animator star = hud.imageStarRunning.gameObject.AddComponent<Animator>();
        star.AddState("StarIdle");
        star.AddState("StarBumpAnimation", 0.5f, 0, "StarIdle");
        star.AddState("StarDoneAnimation", 0.5f);
        hud.spriteStarGold = spriteGold;
        hud.spriteStarSilver = spriteSilver;
        hud.spriteStarBronze = spriteBronze;
        hud.buttonPause = ButtonObject("ButtonPause", gameObject.transform, hud.OnPauseClicked);

        GameObject panel = UI("AbilityPanel", gameObject.transform);
        panel.AddComponent<CanvasGroup>();
        hud.abilityPanel = panel.AddComponent<AbilityPanel>();
        // Button order in the panel follows this array; Nuke alone gets the AbilityButtonNuke
        // subclass and is one-shot, and Speed alone is a toggle.
        Ability[] abilities = { Ability.Blocker, Ability.Bridge, Ability.Explode, Ability.Jump, Ability.Bomb, Ability.Rush, Ability.Nuke, Ability.Speed };
        hud.abilityPanel.abilityButtons = new AbilityButton[abilities.Length];
        for (int i = 0; i < abilities.Length; i++)
        {
            GameObject buttonObject = UI("Button" + abilities[i], panel.transform);
            buttonObject.AddComponent<Image>();
            AbilityButton button = abilities[i] == Ability.Nuke ? buttonObject.AddComponent<AbilityButtonNuke>() : buttonObject.AddComponent<AbilityButton>();
            buttonObject.AddComponent<Button>().onClick.AddListener(button.OnClicked);
            buttonObject.AddComponent<Animator>().AddState("Highlighted", 0.2f);
            button.ability = abilities[i];
            button.abilityPanel = hud.abilityPanel;
            button.imageAbility = Img("Icon", buttonObject.transform);
            button.labelCounter = Label("Counter" + abilities[i], buttonObject.transform);
            button.imageHint = Img("Hint", buttonObject.transform);
            button.isOneShot = abilities[i] == Ability.Nuke;
            button.isToggle = abilities[i] == Ability.Speed;
            hud.abilityPanel.abilityButtons[i] = button;
        }
        return hud;
    }

    static MenuSummary SummaryMenu(Transform canvas)
    {
        GameObject gameObject = UI("MenuSummary", canvas);
        gameObject.AddComponent<CanvasGroup>();
        MenuSummary summary = gameObject.AddComponent<MenuSummary>();
        // The close delay is 1.5 s. The retry button is wired but kept in no field, while
        // continue, scores, plus and remove-ads are stored for the summary to reach.
        summary.closeDelayTime = 1.5f;
        summary.labelLemmings = Label("LabelLemmings", gameObject.transform);
        summary.labelLevel = Label("LabelLevel", gameObject.transform);
        summary.labelText = Label("LabelText", gameObject.transform);
        summary.imageStar = Img("Star", gameObject.transform);
        summary.spriteStarGold = spriteGold;
        summary.spriteStarSilver = spriteSilver;
        summary.spriteStarBronze = spriteBronze;
        summary.audioClipStars = AudioClip.Create("Stars");
        ButtonObject("ButtonRetry", gameObject.transform, summary.OnRetryClicked);
        summary.buttonContinue = ButtonObject("ButtonContinue", gameObject.transform, summary.OnContinueClicked);
        Button scores = ButtonObject("ButtonScores", gameObject.transform, summary.OnScoresClicked);
        summary.buttonScores = (RectTransform)scores.transform;
        summary.labelScores = Label("LabelScores", scores.transform);
        Button plus = ButtonObject("ButtonPlus", gameObject.transform, summary.OnVideoClicked);
        summary.buttonPlus = (RectTransform)plus.transform;
        summary.labelWatchVideo = Label("LabelWatchVideo", plus.transform);
        summary.buttonRemoveAds = (RectTransform)ButtonObject("ButtonRemoveAds", gameObject.transform, summary.OnRemoveAdsClicked).transform;
        return summary;
    }

    // ---- level pieces ----

    static GameObject Box(string name, float x, float y, float width, float height)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, y, 0);
        // The box is centred on (x, y, 0) and is 1 deep, so it covers x − width/2 to x + width/2:
        // Box("Floor", 0, −0.25, 14, 0.5) spans −7 to 7 with its top at 0.
        gameObject.AddComponent<BoxCollider>().size = new Vector3(width, height, 1);
        return gameObject;
    }

    static Spawner SpawnerObject(float x, float y, int lemmings)
    {
        GameObject gameObject = new GameObject("Spawner") { tag = "Spawner" };
        gameObject.transform.position = new Vector3(x, y, 0);
        Spawner spawner = gameObject.AddComponent<Spawner>();
        spawner.lemmingsToSpawn = lemmings;
        spawner.prefabLemming = prefabLemming;
        return spawner;
    }

    static void GoalObject(float x, float y, int required)
    {
        GameObject gameObject = Box("Goal", x, y, 1, 1);
        gameObject.tag = "Goal";
        gameObject.GetComponent<BoxCollider>().isTrigger = true;
        Animator animator = gameObject.AddComponent<Animator>();
        animator.AddState("GoalIdle");
        animator.AddState("GoalClose");
        Goal goal = gameObject.AddComponent<Goal>();
        goal.lemmingsRequired = required;
        goal.textGoalCounter = Child("GoalCounter", gameObject.transform).AddComponent<TMPro.TextMeshPro>();
    }

    static void ExplodableObject(string name, float x, float y, float z, Vector3 size)
    {
        GameObject gameObject = Box(name, x, y, size.x, size.y);
        // Box places the object at z = 0, so the position is set again to apply z; the collider
        // keeps size.x and size.y from Box, with a depth of 1.
        gameObject.transform.position = new Vector3(x, y, z);
        gameObject.tag = "Explodable";
        gameObject.layer = LayerExplodable;
        gameObject.AddComponent<Explodable>().prefabExplosion = prefabExplosion;
    }

    static void ElevatorObject(string name, float x, float y, float destinationY, float speed)
    {
        GameObject gameObject = Box(name, x, y, 2, 0.5f);
        gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("ElevatorLoop", 1f);
        Elevator elevator = gameObject.AddComponent<Elevator>();
        elevator.destinationY = destinationY;
        elevator.movementSpeed = speed;
        elevator.destroyExplodables = true;
        // 1 << 9 selects only the explodable layer, the one ExplodableObject gives crates and
        // walls.
        elevator.explodableLayerMask = 1 << LayerExplodable;
        elevator.clipDone = AudioClip.Create("ElevatorDone");
        elevator.audioSourceExplosion = Child("ExplosionSound", gameObject.transform).AddComponent<AudioSource>();
    }

    static Mesh Cube()
    {
        Mesh mesh = new Mesh();
        Vector3[] v = new Vector3[8];
        for (int i = 0; i < 8; i++)
            v[i] = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
        mesh.vertices = v;
        // Two triangles a face, wound so that their normals point outwards.
        mesh.triangles = new[] { 2, 6, 7, 2, 7, 3, 0, 1, 5, 0, 5, 4, 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 };
        return mesh;
    }

    // ---- UI ----

    static GameObject Child(string name, Transform parent)
    {
        GameObject gameObject = new GameObject(name);
        // With false, the child keeps its local values, so it sits at its parent's origin.
        gameObject.transform.SetParent(parent, false);
        return gameObject;
    }

    static GameObject UI(string name, Transform parent)
    {
        // The RectTransform is given at construction, so UI children lay out under a canvas; a
        // null parent leaves the object at the scene root.
        GameObject gameObject = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            gameObject.transform.SetParent(parent, false);
        return gameObject;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Img(string name, Transform parent)
    {
        return UI(name, parent).AddComponent<Image>();
    }

    /// <summary>
    /// Adds an Image, then a Button with the given listener, and returns the Button; callers reach
    /// the Image or transform through it.
    /// </summary>
    static Button ButtonObject(string name, Transform parent, UnityAction onClick)
    {
        GameObject gameObject = UI(name, parent);
        gameObject.AddComponent<Image>();
        Button button = gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }
}
