/*
 * Drives whole levels through the World and Engine harness and checks gameplay against fixed
 * numbers: the clock and star tiers, spawners, walking, goals, each ability, nuke, speed, pause,
 * hints and scenery. The static helpers keep one pattern: launch a scene, wait with World.RunUntil
 * for a state such as a grounded lemming, then act through World.Click and Program.Tap. Each
 * ability is applied by clicking its panel button first and then tapping a lemming, so that order
 * matters. Timings are asserted as windows around a value because Engine.Run moves time in steps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    static Game G { get { return World.game; } }
    /// <summary>
    /// Indexes the live list, so it only works after that many lemmings have spawned. Lemmings that
    /// are saved, lost or blown up leave the list and shift the indices of the rest.
    /// </summary>
    static Lemming L(int i) { return (Lemming)World.game.lemmings[i]; }
    static AbilityButton B(string ability) { return World.Find<AbilityButton>("Button" + ability); }
    static AbilityPanel Panel { get { return World.Find<AbilityPanel>("AbilityPanel"); } }
    static Animator Cam { get { return Camera.main.GetComponent<Animator>(); } }
    static bool In(Animator animator, int layer, string state) { return animator.GetCurrentAnimatorStateInfo(layer).IsName(state); }
    static int Played(string clip) { return AudioSource.clipsPlayedAtPoint.Count(c => c.name == clip); }
    static void Place(Lemming lemming, float x, float y) { lemming.transform.position = new Vector3(x, y, 0); }

    /// <summary>
    /// Asserts only that the click and the tap each hit something. A refused ability still passes
    /// here, so callers must check the ability or the count themselves.
    /// </summary>
    static void Give(string ability, int lemming)
    {
        Assert.True(World.Click("Button" + ability));
        Assert.True(Program.Tap(lemming));
    }

    static Lemming Landed(int i)
    {
        // The Count check comes first and short-circuits, so L(i) is never read before lemming i
        // exists. The wait gives up after 10 seconds.
        World.RunUntil(() => G.lemmings.Count > i && L(i).isGrounded, 10);
        return L(i);
    }

    [Fact]
    public void LevelStartTakesConfigTimesAddsTheBonusAndSumsSpawnersAndGoals()
    {
        World.Launch();
        // The served config gives Level_2 a TimeLeft of 50, and the profile bonus of 30 lifts it
        // to the 80 seconds checked below.
        Bucket.Serve("appconfig_v1.android.plist", Bucket.Plist("<key>Game</key><dict><key>Level</key><dict><key>Level_2</key><dict>" +
            "<key>TimeLeft</key><real>50</real><key>TimeGold</key><real>45</real><key>TimeSilver</key><real>35</real></dict></dict></dict>"));
        GameEngineSingleton<GameEngineAppConfig>.Initialize();
        World.RunUntil(() => GameEngineSingleton<GameEngineAppConfig>.Instance.hasDownloaded);
        GameEngineSingleton<PlayerProfile>.Instance.timeBonus = 30;
        // Level_2 with a second spawner and goal, built before the level wakes.
        Engine.Build(() =>
        {
            Engine.LoadScene("Level_2");
            Object.Instantiate(GameObject.Find("Spawner"));
            Object.Instantiate(GameObject.Find("Goal"));
        });
        // 50 from the config plus the bonus of 30 gives 80, shown as "01:20". Level_2 has one
        // spawner and one goal; with their copies the totals double, 5 + 5 = 10 to spawn (one
        // release leaves 4 in the spawner test) and 3 + 3 = 6 required.
        Assert.Equal(80, G.timeLeft);
        Assert.Equal(new[] { 45f, 35f, 30f }, new[] { G.timeGold, G.timeSilver, G.timeBronze });
        Assert.Equal(10, G.lemmingsToSpawn);
        Assert.Equal(6, G.lemmingsRequired);
        // The label is only written once a frame has run, so one frame is stepped before reading
        // it.
        Engine.Frame(1f / 60f);
        Assert.Equal("01:20", World.Label("LabelTime"));
        // A boosted run can only show the finished star.
        Assert.Null(GameObject.Find("StarRunning"));
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void HudClockShowsMinutesAndSecondsEveryHalfSecond()
    {
        World.Launch("Level_1");
        // Level_1 starts with 90 seconds. The label only refreshes about every half second, so
        // after 0.4 s it still reads "01:30", and the change comes within the next 0.2 s.
        Assert.Equal("01:30", World.Label("LabelTime"));
        Engine.Run(0.4f);
        Assert.Equal("01:30", World.Label("LabelTime"));
        World.RunUntil(() => World.Label("LabelTime") != "01:30", 0.2f);
        Assert.Equal("01:29", World.Label("LabelTime"));
        // Setting the time directly checks that the label waits for its next refresh: after 0.25 s
        // it still shows "01:29". The refresh then falls while timeLeft is between 59.6 and 59.75,
        // which is shown as "00:59".
        G.timeLeft = 60.2f;
        Engine.Run(0.25f);
        Assert.Equal("01:29", World.Label("LabelTime"));
        World.RunUntil(() => World.Label("LabelTime") != "01:29", 0.3f);
        Assert.InRange(G.timeLeft, 59.6f, 59.75f);
        Assert.Equal("00:59", World.Label("LabelTime"));
    }

    [Fact]
    public void StarDropsGoldSilverBronzeDoneWithItsSpriteHeartbeatAndVignetteUnder10s()
    {
        World.Launch("Level_1");
        Image star = World.Find<Image>("StarRunning");
        Assert.Equal("StarGold", star.sprite.name);
        string[] tiers = { "StarSilver", "StarBronze" };
        // Dropping below 50 seconds gives silver and below 30 gives bronze. Every drop must bump
        // the star, play one more heartbeat (1, then 2) and play the single vignette on camera
        // layer 1.
        float[] times = { 50, 30 };
        for (int i = 0; i < 2; i++)
        {
            G.timeLeft = times[i];
            Engine.Run(0.55f);
            Assert.Equal(tiers[i], star.sprite.name);
            Assert.True(In(star.GetComponent<Animator>(), 0, "StarBumpAnimation"));
            Assert.Equal(i + 1, Played("HeartBeat"));
            Assert.True(In(Cam, 1, "SingleVignetting"));
        }
        // Below 10 seconds the star is hidden and the camera loops the vignette. No third
        // heartbeat plays, so the count stays at 2. 9.6 less the 0.55 s run shows as "00:09".
        G.timeLeft = 9.6f;
        Engine.Run(0.55f);
        Assert.False(star.gameObject.activeSelf);
        Assert.True(In(Cam, 1, "Vignetting"));
        Assert.Equal(2, Played("HeartBeat"));
        Assert.Equal("00:09", World.Label("LabelTime"));
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void SpawnerReleasesItsLemmingsAtAnIntervalUnlessPaused()
    {
        World.Launch("Level_2");
        Spawner spawner = World.Find<Spawner>("Spawner");
        // The first release falls between 0.9 and 1.1 seconds. The Game's count and the spawner's
        // count fall together, from 5 to 4.
        Engine.Run(0.9f);
        Assert.Empty(G.lemmings);
        Engine.Run(0.2f);
        Assert.Single(G.lemmings);
        Assert.Equal(new[] { 4, 4 }, new[] { G.lemmingsToSpawn, spawner.lemmingsToSpawn });
        Assert.Equal(1, L(0).direction);
        // The next release is about 2 s after the first: at 1.8 s there is still one lemming, and
        // by 2.0 s there are two.
        Engine.Run(1.8f);
        Assert.Single(G.lemmings);
        Engine.Run(0.2f);
        Assert.Equal(2, G.lemmings.Count);
        spawner.paused = true;
        // While paused for 4 s nothing spawns and the spawner's count stays at 3. After it
        // resumes, 2 s gives one more release, so both counts read 2.
        Engine.Run(4);
        Assert.Equal(3, spawner.lemmingsToSpawn);
        spawner.paused = false;
        Engine.Run(2);
        Assert.Equal(new[] { 2, 2 }, new[] { G.lemmingsToSpawn, spawner.lemmingsToSpawn });
    }

    [Fact]
    public void LemmingsLandOnPlatformsWalkAndTurnAtWalls()
    {
        World.Launch("Level_3");
        Lemming lemming = Landed(0);
        float x = lemming.transform.position.x;
        // A walker on flat ground covers about 0.5 units in 0.5 s and keeps its height near 0.
        // RushDoublesTheWalkingSpeed compares against this.
        Engine.Run(0.5f);
        Assert.InRange(lemming.transform.position.y, -0.02f, 0.02f);
        Assert.InRange(lemming.transform.position.x - x, 0.45f, 0.55f);
        // Direction -1 appears only after the lemming hits the wall and turns, by which time it is
        // past x = -4.15. The second wait covers the walk back until it turns again.
        World.RunUntil(() => lemming.direction == -1, 5);
        Assert.True(lemming.transform.position.x < -4.15f);
        World.RunUntil(() => lemming.direction == 1, 6);
        Assert.True(lemming.transform.position.x > -8);
        Assert.True(lemming.isGrounded);
    }

    [Fact]
    public void GoalSavesRequiredLemmingsCountsDownAndClosesAtZero()
    {
        World.Launch("Level_1");
        Spawner spawner = World.Find<Spawner>("Spawner");
        // Pointing the spawner left and unpausing it lets lemmings reach the goal with no ability
        // given. Level_1 otherwise keeps its spawner paused until the hinted button is chosen, as
        // HintedBlockerButton... shows.
        spawner.spawnDirection = SpawnDirection.Left;
        spawner.paused = false;
        Goal goal = World.Find<Goal>("Goal");
        Assert.Equal("4", goal.textGoalCounter.text);
        Lemming first = Landed(0);
        // A saved lemming is flagged and taken out of the live list, and the goal counter falls
        // from 4 to 3.
        World.RunUntil(() => G.lemmingsSaved == 1, 10);
        Assert.True(first.reachedGoal);
        Assert.DoesNotContain(first, G.lemmings.Cast<Lemming>());
        Assert.Equal("3", goal.textGoalCounter.text);
        World.RunUntil(() => G.lemmingsSaved == 4, 20);
        Assert.Equal("0", goal.textGoalCounter.text);
        // When the fourth lemming is saved the counter reads "0", the close animation starts and
        // the game ends at once. The closed flag is only set about a second later, when the
        // animation finishes.
        Assert.True(In(goal.GetComponent<Animator>(), 0, "GoalClose"));
        Assert.True(G.gameEnded);
        Engine.Run(1.05f);
        Assert.True(goal.closed);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void LemmingFallingOntoTheGroundPlaneIsLostWithAnImpact()
    {
        World.Launch("Level_2");
        Lemming first = Landed(0);
        // On Level_2 a walker falls off the platform. Hitting the ground plane removes it without
        // counting it as saved, plays one Impact sound and leaves a GroundImpact effect just above
        // y = -4.
        World.RunUntil(() => first.isThroughGroundPlane, 10);
        Assert.DoesNotContain(first, G.lemmings.Cast<Lemming>());
        Assert.Equal(0, G.lemmingsSaved);
        Assert.Equal(1, Played("Impact"));
        Assert.Equal(-3.999f, GameObject.Find("GroundImpact(Clone)").transform.position.y, 3);
        Engine.Run(1.1f);
        // Unity's == treats a destroyed object as null, so this checks that the lemming is
        // destroyed about a second after impact.
        Assert.True(first == null);
    }

    [Fact]
    public void AbilityPanelShowsCountsAndATapAppliesTheSelectedAbility()
    {
        World.Launch("Level_2");
        string[] abilities = { "Blocker", "Bridge", "Explode", "Jump", "Bomb", "Rush" };
        // The counters come from Level_2's stock. Abilities with none left are drawn at alpha 0.3
        // and full ones at 1, and Nuke has no counter label.
        Assert.Equal(new[] { "1", "2", "2", "0", "1", "0" }, abilities.Select(a => World.Label("Counter" + a)));
        Assert.Equal(0.3f, B("Jump").GetComponent<Image>().color.a);
        Assert.Equal(1f, B("Bridge").GetComponent<Image>().color.a);
        Assert.Null(World.Label("CounterNuke"));
        // A button with no stock cannot become the active one.
        World.Click("ButtonJump");
        Assert.Null(Panel.activeAbilityButton);
        Lemming lemming = Landed(0);
        World.Click("ButtonBlocker");
        Assert.Equal(B("Blocker"), Panel.activeAbilityButton);
        // The tap applies the selected ability and uses up its only Blocker, so the counter reads
        // "0" and the button dims to 0.3.
        Assert.True(Program.Tap(0));
        Assert.Equal(Ability.Blocker, lemming.ability);
        Assert.Equal("0", World.Label("CounterBlocker"));
        Assert.Equal(0.3f, B("Blocker").GetComponent<Image>().color.a);
    }

    [Fact]
    public void RefusedTargetsKeepTheCount_AirborneJumpExplodingTwiceBlockerOnExplodingSecondAbility()
    {
        World.Launch("Level_3");
        // Two Explode charges are set here so that the refused second tap shows up as a count of 1
        // rather than 0.
        B("Explode").countLeft = 2;
        World.RunUntil(() => G.lemmings.Count > 0);
        // The lemming is still falling, so Jump is refused. It stays a Walker and Level_3's Jump
        // count stays at 2.
        Give("Jump", 0);
        Assert.Equal(Ability.Walker, L(0).ability);
        Assert.Equal(2, B("Jump").countLeft);
        Landed(0);
        Give("Explode", 0);
        Assert.True(L(0).IsExploding());
        // A second Explode on a lemming whose fuse is already lit is refused, so only one charge
        // is used.
        Assert.True(Program.Tap(0));
        Assert.Equal(1, B("Explode").countLeft);
        Give("Blocker", 0);
        Assert.Equal(Ability.Walker, L(0).ability);
        Landed(1);
        // The one Blocker is spent on lemming 1. Rush is then refused because the lemming already
        // has an ability, so Rush stays at 2.
        Give("Blocker", 1);
        Give("Rush", 1);
        Assert.Equal(Ability.Blocker, L(1).ability);
        Assert.Equal(new[] { 0, 2 }, new[] { B("Blocker").countLeft, B("Rush").countLeft });
    }

    [Fact]
    public void BlockerStandsStillAndTurnsOthersRound()
    {
        World.Launch("Level_2");
        Lemming blocker = Landed(0);
        // The blocker is placed past x = -5.5 so that the second lemming meets it on the way. Its
        // x is recorded once it has stopped.
        World.RunUntil(() => blocker.transform.position.x > -5.5f);
        Give("Blocker", 0);
        float x = blocker.transform.position.x;
        Lemming other = Landed(1);
        // The other lemming turns to the left of the blocker, then turns again at the far wall.
        // After another second it is still left of it, so the blocker kept it on that side while
        // itself staying within 0.001 of its recorded x.
        World.RunUntil(() => other.direction == -1, 5);
        Assert.True(other.transform.position.x < x);
        World.RunUntil(() => other.direction == 1, 5);
        Engine.Run(1);
        Assert.Equal(x, blocker.transform.position.x, 3);
        Assert.True(other.transform.position.x < x);
    }

    [Fact]
    public void BridgeCarriesOthersOverTheGapAndLetsOnesBelowPassUpThroughIt()
    {
        World.Launch("Level_2");
        Lemming builder = Landed(0);
        // Past x = -1.4 the builder is at the gap's edge. Placing the piece spends a Bridge, but
        // the builder stays a Walker.
        World.RunUntil(() => builder.transform.position.x > -1.4f, 10);
        Give("Bridge", 0);
        Bridge bridge = World.Find<Bridge>("BridgePiece(Clone)");
        Assert.Equal(Ability.Walker, builder.ability);
        Lemming other = Landed(1);
        // The second lemming gets past x = 2.2 with its height still near 0, so it crossed on the
        // bridge instead of falling.
        World.RunUntil(() => other.transform.position.x > 2.2f, 10);
        Assert.InRange(other.transform.position.y, -0.02f, 0.02f);
        // The builder is moved under the bridge and launched upward at 8 units/s. The bridge must
        // ignore its collider while it rises through and restore collision once it is above y =
        // 0.6. After 1.5 s it must be standing on the bridge at y ≈ 0, not below the ground plane.
        Place(builder, 0.5f, -1.5f);
        builder.body.velocity = new Vector3(0, 8, 0);
        World.RunUntil(() => bridge.IsLemmingColliderIgnored(builder.collider), 1);
        World.RunUntil(() => builder.transform.position.y > 0.6f, 1);
        Assert.False(Physics.GetIgnoreCollision(builder.collider, bridge.colliderBox));
        Engine.Run(1.5f);
        Assert.False(builder.isThroughGroundPlane);
        Assert.InRange(builder.transform.position.y, -0.02f, 0.02f);
    }

    [Fact]
    public void ExplodeAfterItsFuseDestroysExplodablesNearItAndLeaves()
    {
        World.Launch("Level_2");
        Lemming lemming = Landed(0);
        // x = 3.9 is next to the explodable wall, the same spot used by the bomb test. Blocking
        // first keeps the lemming from walking away before it explodes.
        Place(lemming, 3.9f, 0.01f);
        Give("Blocker", 0);
        Give("Explode", 0);
        Assert.True(lemming.IsExploding());
        // The fuse runs about 5 seconds: at 4.8 s the wall is still there, and by 5.1 s it is
        // gone, an Explosion is spawned and the lemming is out of the live list. The lemming
        // object is only destroyed a frame later.
        Engine.Run(4.8f);
        Assert.NotNull(GameObject.Find("ExplodableWall"));
        Engine.Run(0.3f);
        Assert.Null(GameObject.Find("ExplodableWall"));
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        Assert.DoesNotContain(lemming, G.lemmings.Cast<Lemming>());
        Engine.Frame(1f / 60f);
        Assert.True(lemming == null);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void JumpLiftsAGroundedLemmingOverTheStep()
    {
        World.Launch("Level_3");
        Lemming lemming = Landed(0);
        // The jump is given just before the step at around x = -4.5. It uses one of the two Jumps.
        World.RunUntil(() => lemming.transform.position.x > -4.8f);
        Give("Jump", 0);
        Assert.Equal(Ability.Jump, lemming.ability);
        Assert.Equal(1, B("Jump").countLeft);
        // Passing x = -3.7 shows that the lemming cleared the step. On landing it goes back to
        // Walker and keeps its direction of 1.
        World.RunUntil(() => lemming.transform.position.x > -3.7f, 2);
        World.RunUntil(() => lemming.isGrounded && lemming.ability == Ability.Walker, 2);
        Assert.Equal(1, lemming.direction);
    }

    [Fact]
    public void BombIsHeldTossedAndBlowsUp3sLaterWithinItsRadius()
    {
        World.Launch("Level_2");
        Lemming thrower = Landed(0);
        // x = 2.6 puts the thrower a short walk from the wall. For 0.5 s the bomb is held in its
        // hand, unarmed, while the thrower stands still.
        Place(thrower, 2.6f, 0.01f);
        Give("Bomb", 0);
        Assert.Equal(Ability.Bomb, thrower.ability);
        Bomb bomb = World.Find<Bomb>("Bomb(Clone)");
        Assert.False(bomb.isArmed);
        Engine.Run(0.5f);
        Assert.Equal(thrower.hand.position, bomb.transform.position);
        Assert.Equal(0, thrower.body.velocity.x);
        // The toss arms the bomb within the next half second. After that the thrower goes back to
        // walking.
        World.RunUntil(() => bomb.isArmed, 0.5f);
        World.RunUntil(() => thrower.ability == Ability.Walker, 0.5f);
        // At 2.6 s after arming the wall still stands. The thrower is then moved next to the wall
        // so that the blast at about 3 s destroys both. Lemming 1 stays out of range and survives,
        // and the bomb is switched off rather than destroyed.
        Engine.Run(2.6f);
        Assert.NotNull(GameObject.Find("ExplodableWall"));
        Lemming far = L(1);
        Place(thrower, 3.9f, 0.01f);
        Engine.Run(0.3f);
        Assert.Null(GameObject.Find("ExplodableWall"));
        Assert.False(bomb.gameObject.activeSelf);
        Assert.DoesNotContain(thrower, G.lemmings.Cast<Lemming>());
        Assert.Contains(far, G.lemmings.Cast<Lemming>());
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void RushDoublesTheWalkingSpeed()
    {
        World.Launch("Level_3");
        Lemming lemming = Landed(0);
        Give("Rush", 0);
        float x = lemming.transform.position.x;
        Engine.Run(0.5f);
        Assert.Equal(Ability.Rush, lemming.ability);
        // With Rush the lemming covers about 1.0 unit in 0.5 s, twice the 0.5 a walker covers in
        // LemmingsLandOnPlatformsWalkAndTurnAtWalls.
        Assert.InRange(lemming.transform.position.x - x, 0.95f, 1.05f);
    }

    [Fact]
    public void NukeLocksButtonsStopsSpawnersFusesEveryLemmingAndPlaysTheEffect5sLater()
    {
        World.Launch("Level_2");
        World.RunUntil(() => G.lemmings.Count == 2, 5);
        // A later press: the fuses and the effect's invoke must still fall due in one frame.
        Engine.Run(3);
        Assert.True(World.Click("ButtonNuke"));
        // Nuke empties the Blocker, Bridge and Speed buttons and dims them. It also zeroes the
        // spawn counts in both the Game and the spawner, and lights every live lemming's fuse.
        Assert.All(new[] { "Blocker", "Bridge", "Speed" }, a => Assert.Equal(0, B(a).countLeft));
        Assert.Equal(0.3f, B("Bridge").GetComponent<Image>().color.a);
        Assert.Equal(new[] { 0, 0 }, new[] { G.lemmingsToSpawn, World.Find<Spawner>("Spawner").lemmingsToSpawn });
        Assert.All(G.lemmings.Cast<Lemming>(), l => Assert.True(l.IsExploding()));
        // The nuke effect is due 5 seconds after the press: at 4.8 s camera layer 2 is still
        // "None" and lemmings remain. Within the next 0.4 s they are all gone and the layer plays
        // "Nuke".
        Engine.Run(4.8f);
        Assert.True(In(Cam, 2, "None"));
        Assert.NotEmpty(G.lemmings);
        World.RunUntil(() => G.lemmings.Count == 0, 0.4f);
        Assert.True(In(Cam, 2, "Nuke"));
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void SecondNukePressExplodesAllNowAndLowQualitySkipsTheEffect()
    {
        World.Launch("Level_2");
        // Quality level 0 is the low setting, which is expected to skip the camera's nuke effect
        // entirely.
        QualitySettings.SetQualityLevel(0);
        World.RunUntil(() => G.lemmings.Count == 2, 5);
        World.Click("ButtonNuke");
        Engine.Run(1);
        // Pressing Nuke a second time, one second after the first, blows up every lemming at once
        // instead of waiting for the fuses. Five seconds later layer 2 is still "None" because the
        // effect is skipped on low quality.
        World.Click("ButtonNuke");
        Assert.Empty(G.lemmings);
        Engine.Run(5);
        Assert.True(In(Cam, 2, "None"));
    }

    [Fact]
    public void SpeedTogglesBetweenNormalAndDouble()
    {
        World.Launch("Level_2");
        World.Click("ButtonSpeed");
        Assert.Equal(2, Time.timeScale);
        float left = G.timeLeft;
        // With the time scale at 2, one second of Engine.Run takes 2 seconds off the clock,
        // checked to two decimals.
        Engine.Run(1);
        Assert.Equal(left - 2, G.timeLeft, 2);
        World.Click("ButtonSpeed");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void HudPauseFreezesTimeAndResumesItsSpeedWhileResumeReturnsToNormal()
    {
        World.Launch("Level_2");
        World.Click("ButtonSpeed");
        // Pause is pressed while the speed is doubled. It freezes time at scale 0, plays the HUD's
        // pause state and shows a Resume button, and the clock does not move.
        World.Click("ButtonPause");
        Assert.Equal(0, Time.timeScale);
        Assert.True(In(World.Find<Animator>("Hud"), 0, "HudPause"));
        Assert.NotNull(GameObject.Find("ButtonResume"));
        float left = G.timeLeft;
        Engine.Run(1);
        Assert.Equal(left, G.timeLeft);
        // Ability buttons cannot be selected while the game is paused.
        World.Click("ButtonBridge");
        Assert.Null(Panel.activeAbilityButton);
        // Pressing Pause again brings back the doubled speed, not 1. Calling OnResumeClicked when
        // the game is not paused leaves that speed in place.
        World.Click("ButtonPause");
        Assert.Equal(2, Time.timeScale);
        Assert.True(In(World.Find<Animator>("Hud"), 0, "HudResume"));
        Assert.Null(GameObject.Find("ButtonResume"));
        G.global.menuPause.OnResumeClicked();
        Assert.Equal(2, Time.timeScale);
        World.Click("ButtonPause");
        // Resume from the pause menu resets the speed to normal and clears the paused flag, unlike
        // the Pause toggle above.
        Assert.True(World.Click("ButtonResume"));
        Assert.Equal(1, Time.timeScale);
        Assert.False(G.isPaused);
        Assert.Null(GameObject.Find("ButtonResume"));
    }

    [Fact]
    public void HintedBlockerButtonBlocksTheOthersUntilChosenThenUnpausesItsSpawner()
    {
        World.Launch("Level_1");
        Assert.True(B("Blocker").imageHint.gameObject.activeSelf);
        // While the Blocker hint is showing, the Speed button does nothing and the paused spawner
        // releases no lemmings.
        World.Click("ButtonSpeed");
        Assert.Equal(1, Time.timeScale);
        Engine.Run(3);
        Assert.Empty(G.lemmings);
        World.Click("ButtonBlocker");
        // The hint is hidden and the spawner unpaused after the next frame, not at the click. The
        // first lemming comes within about a second, and after that Speed works again.
        Engine.Frame(1f / 60f);
        Assert.False(B("Blocker").imageHint.gameObject.activeSelf);
        Assert.False(World.Find<Spawner>("Spawner").paused);
        World.RunUntil(() => G.lemmings.Count > 0, 1.1f);
        World.Click("ButtonSpeed");
        Assert.Equal(2, Time.timeScale);
    }

    [Fact]
    public void LevelTitleFadesOutAndHides()
    {
        World.Launch("Level_1");
        CanvasGroup title = World.Find<CanvasGroup>("LevelTitle");
        // The title alpha falls roughly linearly: about 0.5 at half a second. The object is
        // switched off by one second, once alpha is nearly 0.
        Engine.Run(0.5f);
        Assert.InRange(title.alpha, 0.45f, 0.55f);
        World.RunUntil(() => !title.gameObject.activeSelf, 0.5f);
        Assert.True(title.alpha < 0.05f);
    }

    [Fact]
    public void ElevatorRidesUpToItsDestinationDestroyingCratesAndConveyorScrolls()
    {
        World.Launch("Level_3");
        Elevator elevator = World.Find<Elevator>("Elevator");
        Material belt = World.Find<ConveyorBelt>("ConveyorBelt").beltMaterial;
        float offset = belt.mainTextureOffset.x;
        Engine.Run(1);
        // The belt's texture offset scrolls 0.6 per second along x.
        Assert.Equal(offset + 0.6f, belt.mainTextureOffset.x, 3);
        // Putting a landed lemming on the elevator at x = -2 starts it. The exact equality with
        // 2.75 depends on the elevator stopping right on its destination, by which point the crate
        // is destroyed and one ElevatorDone one-shot has played.
        Place(Landed(0), -2, 0.01f);
        World.RunUntil(() => elevator.transform.position.y == 2.75f, 5);
        Assert.Null(GameObject.Find("Crate"));
        Assert.Equal("ElevatorDone", elevator.audioSourceElevator.oneShots.Single().name);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void Level4LedgeKeepsOnlyTopFacesAndElevatorDescendsDestroyingTheCrate()
    {
        World.Launch("Level_4");
        Mesh ledge = World.Find<MeshCollider>("Ledge").sharedMesh;
        Vector3[] v = ledge.vertices;
        // Six indices make two triangles, and each one's vertices lie at y = 0.5, so only the
        // ledge's top face is kept for collision.
        Assert.Equal(6, ledge.triangles.Length);
        Assert.All(ledge.triangles, i => Assert.Equal(0.5f, v[i].y));
        Lemming lemming = Landed(0);
        Engine.Run(0.2f);
        // The first lemming lands on the ledge, about 4 units up.
        Assert.InRange(lemming.transform.position.y, 3.98f, 4.02f);
        Elevator elevator = World.Find<Elevator>("ElevatorDown");
        World.RunUntil(() => elevator.transform.position.y == -0.25f, 8);
        Assert.Null(GameObject.Find("Crate"));
        Vector2[] uv = lemming.GetComponent<GameEngineAnimatedCharacterMeshUVColorizer>().meshRenderer.sharedMesh.uv;
        // The UV heights are rounded to three decimals so that floating-point noise does not break
        // the exact comparison.
        Assert.Equal(new[] { 1.7f, 1.5f, 1.3f, 1.7f }, uv.Select(u => (float)System.Math.Round(u.y, 3)));
        Assert.Empty(Engine.exceptions);
    }
}
