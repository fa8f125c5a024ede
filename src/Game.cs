/*
 * Runs one level. It loads per-level time limits from app config and gathers spawners and goals by
 * tag to total the lemmings to spawn and to save. It then counts time down and ends the level on
 * success, timeout, an empty field or a field of blockers only. OnLemmingSpawned,
 * OnLemmingsGoalReached and OnLemmingsDeactivate maintain the list and counters that
 * CheckGameFinished reads every frame. A touch picks the nearest lemming on screen and applies the
 * selected ability if the rules allow. Repeating timers refresh the clock and star tier every half
 * second and the blockers-only flag every second.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Game : MonoBehaviour
{
    /// <summary>
    /// These inspector values are fallbacks; Awake replaces them with app config values keyed by
    /// the level name.
    /// </summary>
    public float timeLeft = 0;
    public float timeGold = 0;
    public float timeSilver = 0;
    public float timeBronze = 0;
    public bool timeDisabled = false;

    public int abilityBlocker = 0;
    public int abilityBridge = 0;
    public int abilityExplode = 0;
    public int abilityBomb = 0;
    public int abilityJump = 0;
    public int abilityRush = 0;

    public bool disableNuke;
    public bool disableSpeed;
    public bool hintAbilityBlocker = false;

    public bool abilityPanelHidden = false;

	[HideInInspector] public AbilityPanel abilityPanel;
	[HideInInspector] public ArrayList lemmings;
	[HideInInspector] public ArrayList spawners;
	[HideInInspector] public ArrayList goals;
	[HideInInspector] public Global global;
	public float timeScale = 1f;
	public bool isPaused = false;
	public bool gameEnded = false;

	public float maxTouchDistance = 50f;

	[HideInInspector] public int lemmingsSaved = 0;
	[HideInInspector] public int lemmingsRequired = 0;
	[HideInInspector] public int lemmingsToSpawn = 0;

	/// <summary>
	/// The current star tier is 1 for gold, 2 for silver, 3 for bronze and 4 for none; starting at
	/// 1 means the first UpdateTime changes nothing while time is above the gold limit.
	/// </summary>
	private int possibleStar = 1;
    /// <summary>
    /// This is true only when at least one lemming exists and every one of them is a blocker.
    /// </summary>
    private bool justBlockers = false;
    private bool vignettingStarted = false;

    public float oldTimeScale;

	/// <summary>
	/// Set by the first Nuke selection; a second selection then detonates everything at once.
	/// </summary>
	public bool didNuke;

	void Awake()
	{
        GameEngineSingleton<GameEngine>.Initialize();
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Play", new Dictionary<string, object>() { { "Level", Application.loadedLevelName } });
        GameEngineSingleton<GameEngine>.Instance.location = "Game";

        if(Application.loadedLevelName == "Level_1" ||
            Application.loadedLevelName == "Level_2" ||
            Application.loadedLevelName == "Level_3" ||
            Application.loadedLevelName == "Level_7")
        {
            GameEngineSingleton<GameEngineAds>.Instance.HideBanner(false);
        }
        // Keys take the form Game/Level/<scene name>/TimeLeft, and the inspector value is passed
        // as the fallback.
        timeLeft = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Game/Level/" + Application.loadedLevelName + "/TimeLeft", timeLeft);
		timeGold = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Game/Level/" + Application.loadedLevelName + "/TimeGold", timeGold);
		timeSilver = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Game/Level/" + Application.loadedLevelName + "/TimeSilver", timeSilver);
		timeBronze = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Game/Level/" + Application.loadedLevelName + "/TimeBronze", timeBronze);
        // Any nonzero timeBonus also makes UpdateTime skip every star tier and go straight to tier
        // 4.
        timeLeft += GameEngineSingleton<PlayerProfile>.Instance.timeBonus;

        lemmings = new ArrayList();
        spawners = new ArrayList();
        goals = new ArrayList();
        global = GameObject.Find("Global").GetComponent<Global>();
        
        // Totals are summed only here, and each object tagged Spawner or Goal must carry the
        // matching component because GetComponent is used unchecked.
        GameObject[] spawnerObjects = GameObject.FindGameObjectsWithTag("Spawner");
        foreach (GameObject spawnerObject in spawnerObjects)
        {
            spawners.Add(spawnerObject.GetComponent<Spawner>());
            lemmingsToSpawn += spawnerObject.GetComponent<Spawner>().lemmingsToSpawn;
        }
        
        GameObject[] goalObjects = GameObject.FindGameObjectsWithTag("Goal");
        foreach (GameObject goalObject in goalObjects)
        {
            goals.Add(goalObject.GetComponent<Goal>());
            lemmingsRequired += goalObject.GetComponent<Goal>().lemmingsRequired;
        }

        if(timeDisabled)
        {
            global.hud.labelTime.gameObject.SetActive(false);
        }

        if(abilityPanelHidden)
        {
            global.abilityPanel.GetComponent<CanvasGroup>().alpha = 0;
        }
    }
	
	void Start ()
	{
        // UpdateTime also runs once immediately so the label and star are correct before the first
        // repeat at 0.5 seconds.
        InvokeRepeating("UpdateTime", 0.5f, 0.5f);
        InvokeRepeating("CheckJustBlockers", 1f, 1f);
        UpdateTime();
    }

    void CheckJustBlockers()
    {
        // An empty list counts as not blockers-only, because CheckGameFinished treats an empty
        // field as its own ending.
        if(lemmings.Count == 0)
        {
            justBlockers = false;
            return;
        }
        
        foreach(Lemming lemming in lemmings)
        {
            if(lemming.ability != Ability.Blocker)
            {
                justBlockers = false;
                return;
            }
        }

        justBlockers = true;
    }

    /// <summary>
    /// Called by UpdateTime only when the tier changes, and tier 4 hides the star.
    /// </summary>
    public void ChangeImage()
    {
        if(possibleStar == 1)
        {
            global.hud.imageStarRunning.sprite = global.hud.spriteStarGold;
        }
        else if(possibleStar == 2)
        {
            global.hud.imageStarRunning.sprite = global.hud.spriteStarSilver;
        }
        else if(possibleStar == 3)
        {
            global.hud.imageStarRunning.sprite = global.hud.spriteStarBronze;
        }
        else
        {
            global.hud.imageStarRunning.gameObject.SetActive(false);
        }

        // Until the looping vignette starts, each tier change also plays a heartbeat and a single
        // vignette pulse.
        if(!vignettingStarted)
        {
            AudioSource.PlayClipAtPoint(global.audioClipHeartBeat, Camera.main.transform.position);
        
            Camera.main.GetComponent<Animator>().Play("SingleVignetting", 1, 0);
        }
    }

    void UpdateTime()
    {
        if(timeDisabled)
            return;
            
        // Below 10 seconds the looping vignette replaces those single pulses, and this happens
        // only once per level.
        if(timeLeft < 10 && !vignettingStarted)
        {
            Camera.main.GetComponent<Animator>().CrossFade("Vignetting", 0, 1);
            vignettingStarted = true;
        }

        // For example, 125.4 seconds gives "02:05" and 59.6 gives "00:59".
        global.hud.labelTime.text = "" + Mathf.Floor(timeLeft / 60).ToString("00") + ":" + Mathf.Floor(timeLeft % 60).ToString("00");

        // Tiers are checked from best to worst. The bump animation and the star's image change
        // only when the tier actually changes.
        if(timeLeft > timeGold && GameEngineSingleton<PlayerProfile>.Instance.timeBonus == 0)
        {
            if(possibleStar != 1)
            {
                possibleStar = 1;
                global.hud.imageStarRunning.GetComponent<Animator>().Play("StarBumpAnimation", 0, 0f);
                ChangeImage();
            }
        }
        else if(timeLeft > timeSilver && GameEngineSingleton<PlayerProfile>.Instance.timeBonus == 0)
        {
            // For example, with gold 60, silver 40 and 45 seconds left, the gold test fails and
            // this branch sets tier 2.
            if(possibleStar != 2)
            {
                possibleStar = 2;
                global.hud.imageStarRunning.GetComponent<Animator>().Play("StarBumpAnimation", 0, 0f);
                ChangeImage();
            }
        }
        else if(timeLeft > timeBronze && GameEngineSingleton<PlayerProfile>.Instance.timeBonus == 0)
        {
            if(possibleStar != 3)
            {
                possibleStar = 3;
                global.hud.imageStarRunning.GetComponent<Animator>().Play("StarBumpAnimation", 0, 0f);
                ChangeImage();
            }
        }
        else
        {
            if(possibleStar != 4)
            {
                possibleStar = 4;
                // Dropping to no star plays a different animation from the tier bumps above.
                global.hud.imageStarRunning.GetComponent<Animator>().Play("StarDoneAnimation", 0, 0f);
                ChangeImage();
            }
        }
    }
	
	/// <summary>
	/// Called every frame once gameEnded is set: the first call opens the summary, and later calls
	/// only fade the HUD out by one alpha unit per second.
	/// </summary>
	void ShowSummary(float delayTime = 1f)
	{
		if(!gameEnded)
            return;
        
		if(!global.menuSummary.IsOpen)
		{
			if(didNuke)
				delayTime = 2f;

			global.menuSummary.openDelayTime = delayTime;
            // The time scale is reset so the summary and the fade run at normal speed after a
            // Speed toggle, and a pending delayed Nuke is cancelled.
            Time.timeScale = 1f;

            if(vignettingStarted)
            {
                Camera.main.GetComponent<Animator>().CrossFade("Default", 1, 1);
            }
            
            CancelInvoke("Nuke");

			global.menuManager.ShowMenu(global.menuSummary, true, -1f);
		}
		else
		{
			if(global.hudCanvasGroup.alpha > 0)
			{
				global.hudCanvasGroup.alpha -= Time.deltaTime;
			}
		}
	}

	void CheckGameFinished()
	{
        if(!gameEnded)
        {
            // Timeout and success end the level even while lemmings are still to spawn; with no
            // goals, lemmingsRequired is 0 and the first frame already counts as success.
            if(!timeDisabled && timeLeft <= 0)
            {
                gameEnded = true;
            }

            if(lemmingsSaved >= lemmingsRequired)
            {
                AudioSource.PlayClipAtPoint(global.audioClipCheer, Camera.main.transform.position);
                gameEnded = true;
            }

            // The empty-field and blockers-only endings apply only once every lemming has spawned,
            // so until then ShowSummary is not reached from this branch.
            if(lemmingsToSpawn > 0)
                return;

			if(lemmings.Count == 0)
			{
				gameEnded = true;
			}

            if(justBlockers)
            {
                gameEnded = true;
            }
            
			ShowSummary();
		}
		else
		{
			ShowSummary();
		}
	}
	
	void Update ()
	{
        if(!gameEnded && !timeDisabled)
        {
		    timeLeft -= Time.deltaTime;

            if(timeLeft < 0)
                timeLeft = 0;
        }

        // Touch input is handled before the end check every frame, including after the level has
        // ended.
        HandleTouchedLemming();
		CheckGameFinished();
	}
	
	public void OnLemmingSpawned(Lemming lemming)
	{
        // Driving this to 0 is what lets CheckGameFinished test for an empty field.
        lemmingsToSpawn--;
		lemmings.Add(lemming);
	}
	
	public void OnLemmingsDeactivate(Lemming lemming)
	{
		if(lemmings.Contains(lemming))
		{
			lemmings.Remove(lemming);
		}
	}
	
	public void OnLemmingsGoalReached(Lemming lemming, bool required)
	{
		if(required)
		{
			lemmingsSaved++;
			// Arrivals beyond the requirement are not counted; with 5 required, a sixth required
			// arrival leaves the count at 5.
			lemmingsSaved = Mathf.Clamp(lemmingsSaved, 0, lemmingsRequired);
		}
	}

    /// <summary>
    /// Plays the camera nuke animation only on high quality, either 5 seconds after the first Nuke
    /// selection or at once on the second.
    /// </summary>
    public void Nuke()
    {
        if(GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.High)
        {
            Camera.main.GetComponent<Animator>().Play("Nuke", 2);
        }
    }
	
	public void OnAbilitySelected(AbilityButton abilityButton)
    {
		if(abilityButton == null)
		{
			Debug.Log("Selected ability: <None>");
			return;
		}

        Debug.Log("Selected ability: " + abilityButton.ability);

		if(abilityButton.ability == Ability.Nuke)
		{
			// On a second selection every lemming is given Explode(true), the nuke animation runs
			// at once and the scheduled one is cancelled.
			if(didNuke)
			{
				foreach(Lemming lemming in lemmings)
				{
					lemming.Explode(true);
				}

                Nuke();
                CancelInvoke("Nuke");
			}
			else
			{
				// On the first selection the other buttons are locked, all spawning is stopped,
				// every lemming is given Explode(false) and the nuke animation is scheduled for 5
				// seconds later.
				global.hud.abilityPanel.LockAllButtonsExcept(abilityButton);

				foreach(Spawner spawner in spawners)
				{
					spawner.lemmingsToSpawn = 0;
				}

				foreach(Lemming lemming in lemmings)
				{
					lemming.Explode(false);
				}

				lemmingsToSpawn = 0;

                Invoke("Nuke", 5f);

				GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(2);

                didNuke = true;
			}
		}

        // Speed toggles between 1 and 2, and any other time scale is left as it is.
        if(abilityButton.ability == Ability.Speed)
        {
            if(Time.timeScale == 1)
            {
                Time.timeScale = 2;
            }
            else if(Time.timeScale == 2)
            {
                Time.timeScale = 1;
            }
        }
	}

	/// <summary>
	/// Jump needs a grounded lemming, every ability except Explode needs a plain Walker, Explode is
	/// refused for a lemming that already has Explode or is exploding, and Blocker is refused while
	/// exploding.
	/// </summary>
	private bool CanExecuteSelectedAbility(Lemming lemming)
	{
		if(lemming == null)
		{
			return false;
		}

		if(global.abilityPanel.activeAbilityButton == null)
		{
			return false;
		}

		Ability ability = global.abilityPanel.activeAbilityButton.ability;
        if(ability == Ability.Jump && !lemming.isGrounded)
		{
			return false;
		}

		if(ability != Ability.Explode && lemming.ability != Ability.Walker)
		{
			return false;
		}

		if(ability == Ability.Explode)
		{
            if (lemming.ability == Ability.Explode || lemming.IsExploding())
            {
                return false;
            }
        }

		if(ability == Ability.Blocker && lemming.IsExploding())
		{
			return false;
		}

		return true;
	}
	
	private void HandleTouchedLemming()
	{
        Lemming lemming = GetTouchedLemming();

        if(CanExecuteSelectedAbility(lemming))
        {
            // UseAbility is called only after the checks pass, and the ability is applied only
            // when it returns true; Nuke and Speed have no case here.
            if(global.abilityPanel.activeAbilityButton != null && global.abilityPanel.activeAbilityButton.UseAbility())
            {
                switch(global.abilityPanel.activeAbilityButton.ability)
                {
                    case Ability.Blocker:
                        GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(1);
                        lemming.Block(true);
                        break;
                    case Ability.Bridge:
                        lemming.Bridge();
                        break;
                    case Ability.Explode:
                        lemming.Explode(false);
                        break;
                    case Ability.Jump:
				        lemming.Jump();
				        break;
                    case Ability.Bomb:
                        lemming.ThrowBomb();
						break;
					case Ability.Rush:
						lemming.Rush();
						break;
                }
            }
        }
	}
	
    /// <summary>
    /// Returns a lemming only in the frame a first touch begins, and null otherwise.
    /// </summary>
    private Lemming GetTouchedLemming()
    {
        Lemming nearestLemming = null;

        bool isDebug = false;
        bool isMobile = true;
    
        if(isDebug && Input.GetMouseButtonDown(0))
        {
            nearestLemming = GetNearestLemming(Input.mousePosition);
        }

        if(isMobile)
        {
            if(Input.touchCount > 0)
            {
                if(Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    nearestLemming = GetNearestLemming(Input.GetTouch(0).position);
                }
            }
        }

        return nearestLemming;
    }

	public Lemming GetNearestLemming(Vector3 screenPosition)
    {
        int lemmingsCount = lemmings.Count;
        // The pick radius is the larger of one sixteenth of the screen height and
        // maxTouchDistance: 120 pixels on a 1920-pixel-high screen, and 50 on a 640-pixel one,
        // where a sixteenth is only 40. A lemming exactly at the radius is not picked.
        float nearestDistance = Mathf.Max(((float)Screen.height / 16), maxTouchDistance);
        Lemming nearestLemming = null;

        for(int i = 0; i < lemmingsCount; i++)
        {
            Lemming lemming = (Lemming) lemmings[i];
            Vector3 lemmingScreenPosition = lemming.GetScreenPosition();
            float distance = Vector3.Distance(screenPosition, lemmingScreenPosition);

            if(distance < nearestDistance)
            {
                nearestDistance = distance;
                nearestLemming = lemming;
            }
        }

        return nearestLemming;
    }

    /// <summary>
    /// The first call saves the time scale, pushes the pause menu and freezes time; the next call
    /// restores the saved scale and pops the menu.
    /// </summary>
    public void Pause()
    {
        if(isPaused)
        {
            Time.timeScale = oldTimeScale;
            isPaused = false;

            global.hud.Resume();
            global.menuManager.PopMenu();
        }
        else
        {
            oldTimeScale = Time.timeScale;

            // A saved 0 is stored as 1 so that unpausing never leaves time frozen.
            if(oldTimeScale == 0)
                oldTimeScale = 1;

            isPaused = true;

            global.hud.Pause();
            global.menuManager.PushMenu(global.menuPause);

            Time.timeScale = 0;
        }
    }

    /// <summary>
    /// Unlike a second Pause call, this sets the time scale to 1, so a saved Speed of 2 is not
    /// restored.
    /// </summary>
    public void Resume()
    {
        if(!isPaused)
            return;
        
        isPaused = false;
        Time.timeScale = 1;

        global.hud.Resume();
        global.menuManager.PopMenu();
    }
}
