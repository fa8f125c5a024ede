/*
 * Tests the game's input, menu, focus, scrolling, camera, crypto, random and build-configuration
 * helpers by building small scenes and asserting on the state that results. Each test starts with
 * World.Launch and creates objects inside Engine.Build. It then drives the scene with Rewired
 * joystick calls, Input keys or ExecuteEvents, and steps frames of 1/60 s. Counters captured by
 * lambdas record which callbacks ran. The shared helpers build RectTransform objects, menus that
 * carry a CanvasGroup, key handlers backed by a UnityEvent, and a 300-by-300 snap scroll view with
 * six indicator dots.
 */
using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InputTests
{
    /// <summary>
    /// The step is always 1/60 s, so the 20-frame sample in the focus test sees 20 equal steps.
    /// </summary>
    static void Frame() => Engine.Frame(1f / 60f);

    /// <summary>
    /// Every object gets a RectTransform, so the UI code and the ScrollRect casts of transform work
    /// on it. SetParent with false keeps the object's local position at zero under the parent.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null)
    {
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent, false);
        return g;
    }

    static Menu MenuObject(string name)
    {
        var g = Obj(name);
        g.AddComponent<CanvasGroup>();
        return g.AddComponent<Menu>();
    }

    /// <summary>
    /// The handler sits on its own child named Key. Tests that want it to fire regardless of
    /// selection set onlyIfSelected to false on the returned handler.
    /// </summary>
    static GameEngineKeyHandler Handler(Transform parent, Action onKey, params string[] keys)
    {
        var h = Obj("Key", parent).AddComponent<GameEngineKeyHandler>();
        h.keys = keys;
        h.onKeyDown = new UnityEvent();
        h.onKeyDown.AddListener(() => onKey());
        return h;
    }

    /// <summary>
    /// The button is held for one frame and released on the next, so the down edge and the up edge
    /// each fall in a frame of their own.
    /// </summary>
    static void Press(Joystick pad, string action)
    {
        pad.SetButton(action, true);
        Frame();
        pad.SetButton(action, false);
        Frame();
    }

    [Fact]
    public void ControllerConnectsAndItsButtonsAndAxesReachItsPlayerOrAllPlayers()
    {
        World.Launch();
        ReInput.Configure(2);
        var input = GameEngineInput.Instance;
        int connected = 0, disconnected = 0;
        GameEngineInput.onControllerConnected += () => connected++;
        GameEngineInput.onControllerDisconnected += () => disconnected++;
        Assert.False(input.IsControllerConnected());
        Engine.LoadScene("Menu");
        Frame();
        Assert.False(input.IsControllerConnected());
        var pad = ReInput.ConnectJoystick("Pad", 1);
        Assert.Equal((1, true), (connected, input.IsControllerConnected()));
        pad.SetButton("Jump", true);
        pad.SetAxis("Horizontal", -0.8f);
        Frame();
        // Player id -1 is expected to see the pad of player 1 too, both as a down edge and as a
        // held button, while player 0 sees nothing.
        Assert.True(input.GetButtonDown("Jump", 1) && input.GetButtonDown("Jump", -1) && input.GetButton("Jump", -1) && input.GetNegativeButtonDown("Horizontal", -1));
        Assert.False(input.GetButton("Jump", 0));
        // The axis passes through unchanged: -0.8 for the pad's player and 0 for player 0, who has
        // no pad.
        Assert.Equal((-0.8f, 0f), (input.GetAxis("Horizontal", 1), input.GetAxis("Horizontal", 0)));
        pad.SetButton("Jump", false);
        Frame();
        Assert.True(input.GetButtonUp("Jump", -1));
        // After this layout call, the test only checks that Jump still gives a down edge for
        // player 1.
        input.EnableLayoutForJoystick(1, 0, false, 1);
        pad.SetButton("Jump", true);
        Frame();
        Assert.True(input.GetButtonDown("Jump", 1));
        // Disconnecting is expected to raise the disconnect event exactly once and to clear the
        // connected state at once, without a frame.
        ReInput.DisconnectJoystick(pad);
        Assert.Equal((1, false), (disconnected, input.IsControllerConnected()));
    }

    [Fact]
    public void SelectObjectSkipsInactiveAndNonInteractableAndSelectionCountsChildrenOnlyWhenAsked()
    {
        World.Launch();
        GameObject hidden = null, locked = null, button = null, child = null;
        Engine.Build(() =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            hidden = Obj("Hidden");
            hidden.SetActive(false);
            locked = Obj("Locked");
            locked.AddComponent<Button>().interactable = false;
            button = Obj("Button");
            child = Obj("Child", button.transform);
        });
        var input = GameEngineInput.Instance;
        // The candidates come in order: null, an inactive object, a Button that is not
        // interactable, then a plain object. The assertions show that the first usable one,
        // button, is the one selected.
        input.SelectObject(null, hidden, locked, button);
        // This selection is expected to take effect only after a frame: until then button stays
        // selected.
        input.Select(child, true);
        Assert.Equal((button, true), (input.selectedGameObject, input.IsObjectSelected(button)));
        Frame();
        Assert.Same(child, input.selectedGameObject);
        // Once child is selected, button counts as selected only when children are included
        // (second argument true); locked never counts as selected.
        Assert.Equal((false, true, false), (input.IsObjectSelected(button), input.IsObjectSelected(button, true), input.IsObjectSelected(locked, true)));
    }

    [Fact]
    public void KeyHandlerFiresOnlyForTheSelectedObjectOfTheTopInteractableMenu()
    {
        World.Launch();
        int fired = 0;
        MenuManager manager = null;
        Menu dialog = null;
        GameObject button = null, other = null;
        Engine.Build(() =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            manager = new GameObject("MenuManager").AddComponent<MenuManager>();
            dialog = MenuObject("Dialog");
            // The dialog's handler ignores selection and pops the top menu on cancel.
            Handler(dialog.transform, () => manager.PopMenu(), "UICancel").onlyIfSelected = false;
            var main = manager.startMenu = MenuObject("Main");
            // The main menu's handler answers both submit and cancel, but only while its own
            // object is selected.
            button = Handler(main.transform, () => fired++, "UISubmit", "UICancel").gameObject;
            other = Obj("Other", main.transform);
        });
        var pad = ReInput.ConnectJoystick("Pad", 0);
        var input = GameEngineInput.Instance;
        Frame();
        input.Select(button);
        Press(pad, "UISubmit");
        // Pressing with button selected counts once. Then, with other selected, the count stays at
        // 1, and it also stays at 1 once the dialog covers the main menu.
        Assert.Equal(1, fired);
        input.Select(other);
        Press(pad, "UISubmit");
        Assert.Equal(1, fired);
        input.Select(button);
        manager.PushMenu(dialog);
        Press(pad, "UISubmit");
        Assert.Equal(1, fired);
        // the dialog's handler pops it in this frame: the menu below must not take the press
        Press(pad, "UICancel");
        Assert.False(dialog.IsOpen);
        Assert.Equal(1, fired);
        // With the dialog closed, cancel reaches the main menu's handler again, and the count
        // becomes 2.
        Press(pad, "UICancel");
        Assert.Equal(2, fired);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void AndroidBackKeyCountsAsUICancelOnlyWithoutAKeyboard()
    {
        World.Launch();
        int cancel = 0, submit = 0, withKeyboard = 0;
        Engine.Build(() =>
        {
            new GameObject("MenuManager").AddComponent<MenuManager>();
            // A null parent puts both handlers at the scene root.
            Handler(null, () => cancel++, "UICancel").onlyIfSelected = false;
            Handler(null, () => submit++, "UISubmit").onlyIfSelected = false;
        });
        // Keyboard support is switched on after the first two handlers are built and before the
        // third one is.
        GameEngine.buildConfiguration.keyboardSupported = true;
        Engine.Build(() => Handler(null, () => withKeyboard++, "UICancel").onlyIfSelected = false);
        Input.SetKey(KeyCode.Escape, true);
        Engine.Run(0.1f);
        // Escape is held for the whole 0.1 s, yet cancel counts a single press. Submit never
        // fires, and the handler built after keyboard support was turned on never fires either.
        Assert.Equal((1, 0, 0), (cancel, submit, withKeyboard));
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void FocusableHighlightsAndFlashesOnlyWithAControllerConnected()
    {
        World.Launch();
        GameObject button = null, focus = null;
        Text text = null;
        int selects = 0;
        Engine.Build(() =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            button = Obj("Button");
            text = Obj("Label", button.transform).AddComponent<Text>();
            focus = Obj("Focus", button.transform);
            var f = button.AddComponent<GameEngineFocusable>();
            f.highlightTextObjects = new Text[0];
            f.highlightImageObjects = new Image[0];
            f.activableObjects = new GameObject[0];
            f.activateFocusObject = true;
            f.colorNormal = Color.gray;
            f.onSelect = new UnityEvent();
            f.onSelect.AddListener(() => selects++);
        });
        var input = GameEngineInput.Instance;
        // With no controller connected, selecting gives no onSelect call. The label takes
        // colorNormal (gray, not Graphic's default white), and the focus object stays hidden.
        input.Select(button);
        Engine.Run(0.5f);
        Assert.Equal((0, Color.gray, false), (selects, text.color, focus.activeSelf));
        // The button is deselected before the pad connects, so the next Select is a fresh
        // selection.
        input.Select(null);
        ReInput.ConnectJoystick("Pad", 0);
        input.Select(button);
        // With a pad connected, the same selection calls onSelect once, turns the label red and
        // shows the focus object.
        Assert.Equal((1, Color.red, true), (selects, text.color, focus.activeSelf));
        var alphas = Enumerable.Range(0, 20).Select(_ => { Frame(); return text.color; }).ToArray();
        // Over 20 frames the label keeps red's r and g while its alpha stays between 0.09 and
        // 0.39. More than 10 distinct colors among the samples show that the alpha keeps changing
        // from frame to frame.
        Assert.All(alphas, c => Assert.True(c.r == 1 && c.g == 0 && c.a >= 0.09f && c.a <= 0.39f));
        Assert.True(alphas.Distinct().Count() > 10);
        input.Select(null);
        // Deselecting restores gray and hides the focus object straight away.
        Assert.Equal((Color.gray, false), (text.color, focus.activeSelf));
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void DragPropagatorPassesDragsOnOnlyPastItsThresholds()
    {
        World.Launch();
        var scroll = Obj("Scroll").AddComponent<ScrollRect>();
        scroll.content = (RectTransform)Obj("Content").transform;
        var propagator = Obj("Item").AddComponent<GameEngineOnDragPropagator>();
        propagator.targets = new Component[] { scroll };
        propagator.threshold = 50;
        propagator.thresholdHorizonal = propagator.thresholdVertical = 10;
        // Each of the four drags carries delta (1,1), and ScrollRect.OnDrag adds that delta on
        // both axes. The content ending at (1,1,0) therefore means exactly one of the drags was
        // passed on.
        foreach (Vector2 at in new[] { new Vector2(40, 20), new Vector2(5, 60), new Vector2(60, 5), new Vector2(60, 20) })
            ExecuteEvents.Execute(propagator.gameObject, new PointerEventData(null) { position = at, delta = Vector2.one }, ExecuteEvents.dragHandler);
        Assert.Equal(new Vector3(1, 1, 0), scroll.content.localPosition);
    }

    /// <summary>
    /// Builds a 300×300 view whose content is also 300×300, with the given number of item children
    /// and six dot images. Only horizontal is set from the argument, so vertical keeps its default
    /// of true in every view. One frame runs before the view is returned.
    /// </summary>
    static GameEngineSnapScrollView SnapView(bool horizontal, int items, int visible, out GameEngineScrollIndicators dots)
    {
        GameEngineSnapScrollView snap = null;
        GameEngineScrollIndicators indicators = null;
        Engine.Build(() =>
        {
            var view = Obj("View");
            ((RectTransform)view.transform).sizeDelta = new Vector2(300, 300);
            var rect = view.AddComponent<ScrollRect>();
            rect.horizontal = horizontal;
            rect.content = (RectTransform)Obj("Content", view.transform).transform;
            rect.content.sizeDelta = new Vector2(300, 300);
            for (int i = 0; i < items; i++)
                Obj("Item" + i, rect.content);
            indicators = Obj("Dots").AddComponent<GameEngineScrollIndicators>();
            for (int i = 0; i < 6; i++)
                Obj("Dot" + i, indicators.transform).AddComponent<Image>();
            snap = view.AddComponent<GameEngineSnapScrollView>();
            snap.itemsVisibleAtOnce = visible;
            snap.scrollIndicators = indicators;
        });
        Frame();
        dots = indicators;
        return snap;
    }

    // The page the dots show (the opaque one among those shown) and how many are shown.
    static (int page, int pages) Dots(GameEngineScrollIndicators dots)
    {
        var shown = dots.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
        // The page is -1 if no shown dot is fully opaque.
        return (shown.FindIndex(t => t.GetComponent<Image>().color.a == 1f), shown.Count);
    }

    [Fact]
    public void SnapScrollViewPagesItsActiveChildrenAndScrollsToThem()
    {
        World.Launch();
        var snap = SnapView(true, 6, 1, out var dots);
        var content = snap.content;
        // Hiding Item1 leaves five active items (Item0, Item2, Item3, Item4, Item5), and the dots
        // show five pages with the first one current.
        content.GetChild(1).gameObject.SetActive(false);
        Frame();
        Assert.Equal((0, 5), Dots(dots));
        string shown = null;
        snap.onPageChange += (page, node) => shown = node.name;
        snap.ScrollTo(9, true);
        // A target of 9 lands on the last page, 4, and the content x is -1200 = -4 × 300.
        Assert.Equal((4, -1200f), (Dots(dots).page, content.localPosition.x));
        snap.ScrollPrev();
        Engine.Run(1);
        // One page back gives page 3, and x is -900. The fourth active item is Item4, because
        // Item1 is hidden.
        Assert.Equal((3, 3, "Item4", -900f), (snap.selectedPage, Dots(dots).page, shown, content.localPosition.x));
        content.GetChild(2).gameObject.SetActive(false);
        Frame();
        // With Item2 hidden too, four pages remain (Item0, Item3, Item4, Item5), and page 3 is
        // still current.
        Assert.Equal((3, 4), Dots(dots));
        snap.ScrollToNode(content.GetChild(4), true);
        // Child 4 is Item4, which is index 2 among the four active items.
        Assert.Equal(2, snap.selectedPage);

        snap = SnapView(false, 4, 1, out dots);
        snap.ScrollTo(1, true);
        // In this vertical view, the opaque dot after ScrollTo(1) is asserted at position 2 of the
        // four shown, not 1.
        Assert.Equal(2, Dots(dots).page);
        ((RectTransform)snap.content.GetChild(3)).anchoredPosition = new Vector2(0, -1050);
        snap.EnsureVisible(snap.content.GetChild(3));
        Assert.Equal(3, snap.selectedPage);

        snap = SnapView(false, 6, 2, out dots);
        snap.itemsPerPage = 2;
        snap.RebuildContent();
        snap.ScrollTo(1);
        Engine.Run(1);
        Assert.Equal(0f, snap.content.localPosition.y);
        Assert.Empty(Engine.exceptions);
    }

    static void Drag(GameEngineSnapScrollView snap, float dx, int frames)
    {
        // The drag starts at x = 500 and moves dx/frames each frame, so -200 over 30 frames is
        // about 6.7 per frame, while -40 over 3 frames is about 13.3 per frame.
        var data = new PointerEventData(null) { position = new Vector2(500, 0), delta = new Vector2(dx / frames, 0) };
        ExecuteEvents.Execute(snap.gameObject, data, ExecuteEvents.beginDragHandler);
        for (int i = 0; i < frames; i++)
        {
            data.position += data.delta;
            ExecuteEvents.Execute(snap.gameObject, data, ExecuteEvents.dragHandler);
            Frame();
        }
        ExecuteEvents.Execute(snap.gameObject, data, ExecuteEvents.endDragHandler);
        // One second runs after the drag ends, so snapping can finish before the assertions.
        Engine.Run(1);
    }

    [Fact]
    public void SlowDragSnapsToTheNearestPageAndFastSwipeJumpsTheVisibleItems()
    {
        World.Launch();
        var snap = SnapView(true, 6, 2, out var dots);
        Drag(snap, -200, 30);
        // A slow drag of -200 lands on the nearest page. With pages 150 apart here, -200 is
        // closest to page 1, so x is -150.
        Assert.Equal((1, 1, -150f), (snap.selectedPage, Dots(dots).page, snap.content.localPosition.x));
        Drag(snap, -40, 3);
        // A fast swipe jumps the two visible items, from page 1 to page 3 (x = -450).
        Assert.Equal((3, 3, -450f), (snap.selectedPage, Dots(dots).page, snap.content.localPosition.x));
        Drag(snap, -40, 3);
        // Another fast swipe stops at 4 (x = -600), not 5. With six items shown two at a time, 4
        // is the last page start that fills the view.
        Assert.Equal((4, -600f), (snap.selectedPage, snap.content.localPosition.x));
        Drag(snap, 40, 3);
        // A fast swipe the other way jumps two pages back, from 4 to 2 (x = -300).
        Assert.Equal((2, -300f), (snap.selectedPage, snap.content.localPosition.x));
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void CameraWidensTheVerticalFieldOfViewToKeepTheDesignWidthOnA4By3Screen()
    {
        World.Launch("Level_1");
        Camera a = null, b = null;
        Engine.Build(() => (a, b) = (new GameObject("A").AddComponent<Camera>(), new GameObject("B").AddComponent<Camera>()));
        // Turns a vertical FOV in degrees and an aspect ratio into the horizontal FOV in radians:
        // 2·atan(tan(fov/2)·aspect).
        Func<float, float, float> horizontal = (fov, aspect) => 2 * MathF.Atan(MathF.Tan(fov * Mathf.Deg2Rad / 2) * aspect);
        (Screen.width, Screen.height) = (1024, 768);
        Engine.Frame(1f / 60f);
        // The horizontal FOV of 60° at 1136:640 is about 91.4°. Keeping that on 4:3 needs a
        // vertical FOV near 75.1°: tan(45.7°) ≈ 1.025, divided by 1.333 gives 0.769, and atan of
        // that is 37.55°.
        Assert.Equal(horizontal(60, 1136f / 640f), horizontal(a.fieldOfView, 4f / 3f), 4);
        Assert.Equal(a.fieldOfView, b.fieldOfView);
        (Screen.width, Screen.height) = (1136, 640);
        GameEngineCamera.Instance.UpdateCameraFOV_VerticalMinus(a);
        // Back at 1136×640, recomputing only camera a returns it to 60°. Camera b keeps its
        // widened value, which is above 70.
        Assert.Equal((60, true), (MathF.Round(a.fieldOfView, 3), b.fieldOfView > 70));
        (Screen.width, Screen.height) = (1024, 768);
        Application.LoadLevel("Level_1");
        Engine.Frame(1f / 60f);
        // After the level reloads on 4:3, the main camera is expected to get the same widened FOV
        // as b.
        Assert.Equal(b.fieldOfView, Camera.main.fieldOfView);
    }

    [Fact]
    public void CryptRoundTripsWithItsKeyAndGivesNullForAWrongOne()
    {
        World.Launch();
        var crypt = GameEngineCrypt.Instance;
        // The text includes a non-ASCII letter, so the round trip covers characters that take more
        // than one byte.
        string key = "0123456789abcdef0123456789abcdef", text = "<dict>Zürich</dict>";
        byte[] data = crypt.encrypt(text, key);
        Assert.Equal(text, crypt.decrypt(data, key));
        Assert.Null(crypt.decrypt(data, "fedcba9876543210fedcba9876543210"));
        // A key this short makes encrypt return null instead of throwing.
        Assert.Null(crypt.encrypt(text, "short"));
        Assert.Equal(("aGVsbG8=", "hello"), (crypt.ToBase64("hello"), crypt.FromBase64("aGVsbG8=")));
    }

    [Fact]
    public void FixedRandomRepeatsItsSequenceFromASeedAndKeepsToItsRanges()
    {
        World.Launch();
        var random = GameEngineFixedRandom.Instance;
        random.Seed(1);
        Assert.Equal(new[] { 41, 18467, 6334, 26500, 19169 }, Enumerable.Range(0, 5).Select(_ => random.Random()));
        // Over 2000 draws, Random(3, 8) produces exactly the values 3 through 8, so both ends are
        // included.
        Assert.Equal(new[] { 3, 4, 5, 6, 7, 8 }, Enumerable.Range(0, 2000).Select(_ => random.Random(3, 8)).Distinct().OrderBy(i => i));
        Assert.All(Enumerable.Range(0, 200), _ => Assert.InRange(random.Random(0.5f, 1.5f), 0.5f, 1.5f));
        // With equal bounds the result is that bound. With min above max (9, 2), the result is the
        // first argument, 9.
        Assert.Equal((5, 9), (random.Random(5, 5), random.Random(9, 2)));
        // At 0 the bool is never true and at 100 it is always true, each over 2000 draws.
        Assert.All(Enumerable.Range(0, 2000), _ => Assert.False(random.RandomBool(0)));
        Assert.All(Enumerable.Range(0, 2000), _ => Assert.True(random.RandomBool(100)));
    }

    [Fact]
    public void ActiveConfigurationIsChosenByNameAndSetsDeviceAndPlatformValues()
    {
        World.Launch();
        var text = new PlatformSpecificString { fallback = "f", android = "a" };
        var flag = new PlatformSpecificBool { android = true, overrideInsideEditor = true };
        var number = new PlatformSpecificInt { android = 1, amazon = 2, overrideInsideEditor = true, overrideInsideEditorValue = 3 };
        Assert.Equal("android", GameEngineDevice.Instance.platformName);
        // After a plain launch the platform is android, so each value reads its android field.
        Assert.Equal(("a", true, 1), (text.get(), flag.get(), number.get()));
        Application.isEditor = true;
        // In the editor, override values win: the flag has no override value set and so reads
        // false, the number reads 3, and the string, which has no override, still reads "a".
        Assert.Equal(("a", false, 3), (text.get(), flag.get(), number.get()));

        World.Launch();
        var settings = GameEngineBuildSettings.getPrefab();
        var amazon = new GameEngineBuildConfiguration { configurationName = "Amazon", buildTarget = GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon };
        settings.configurations.Add(amazon);
        settings.activeConfigurationName = "Amazon";
        // Setting the active name is expected to make GameEngine.buildConfiguration return the
        // matching configuration.
        Assert.Same(amazon, GameEngine.buildConfiguration);
        Assert.Equal((GameEngineDevice.Platform.Amazon, "amazon"), (GameEngineDevice.Instance.platform, GameEngineDevice.Instance.platformName));
        // On Amazon, the string has no amazon value and falls back to "f", the flag's amazon field
        // is unset and reads false, and the number reads 2.
        Assert.Equal(("f", false, 2), (text.get(), flag.get(), number.get()));
        settings.activeConfigurationName = "iOS";
        // A name that matches no configuration gives null.
        Assert.Null(settings.GetActiveConfiguration());

        World.Launch();
        settings = GameEngineBuildSettings.getPrefab();
        var ios = new GameEngineBuildConfiguration { configurationName = "iOS", buildTarget = GameEngineBuildConfiguration.ZendatorBuildTarget.iOS };
        settings.configurations.Add(ios);
        settings.activeConfigurationName = "iOS";
        // Copy changes the active configuration object in place, so GameEngine.buildConfiguration
        // sees the new leaderboards and the new share flag.
        ios.Copy(new GameEngineBuildConfiguration { configurationName = "iOS", buildTarget = ios.buildTarget, leaderboards = new[] { "best" }, isShareSupported = true });
        Assert.Equal((GameEngineDevice.Platform.iOS, "best", true), (GameEngineDevice.Instance.platform, GameEngine.buildConfiguration.leaderboards[0], GameEngine.buildConfiguration.isShareSupported));
    }

    [Fact]
    public void DebugSupportSetsItsFrameRateLimitWithoutVSyncAndQualityFollowsTheSettings()
    {
        World.Launch();
        (Application.targetFrameRate, QualitySettings.vSyncCount) = (-1, 1);
        GameEngineDebugSupport.Initialize();
        Assert.Equal((60, 0), (Application.targetFrameRate, QualitySettings.vSyncCount));
        QualitySettings.SetQualityLevel(1);
        // Quality level 1 is expected to map to Medium.
        Assert.Equal(GameEngineQuality.QualityLevel.Medium, GameEngineQuality.Instance.GetQualityLevelEnum());
    }
}
