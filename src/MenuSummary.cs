/*
 * The end-of-level summary menu. On opening it shows the saved count, decides a win from saved
 * versus required lemmings, grants a gold, silver or bronze star by time left, and reports stars
 * and achievements to GameCenter. Retry and Continue close the menu, play the camera's LevelEnd
 * animation and, on close, reload the level or load the "Menu" scene. Watching a rewarded video
 * adds bonus seconds to the profile, which stops stars from being recorded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuSummary : Menu {

	Game game;

	public Text labelLemmings;
	public Text labelLevel;
	public Text labelText;

	public Image imageStar;
	public Sprite spriteStarGold;
	public Sprite spriteStarSilver;
	public Sprite spriteStarBronze;

	public Button buttonContinue;
	public Text labelScores;
	public AudioClip audioClipStars;

	public Text labelWatchVideo;
	public int secondsOnVideoWatch;

	public RectTransform buttonPlus;
	public RectTransform buttonRemoveAds;
	public RectTransform buttonScores;

	bool backToMain;

	public override void Awake()
	{
		base.Awake ();
		game = GameObject.Find ("Game").GetComponent<Game> ();
	}

	//
	// Menu
	//
	public override void OnMenuOpen()
	{
		// A value of 0 in config hides the video button; the default is 30 seconds.
		secondsOnVideoWatch = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getInt ("Game/SecondsReward", 30);
		if (secondsOnVideoWatch == 0)
			buttonPlus.gameObject.SetActive (false);
		else
			buttonPlus.gameObject.SetActive (true);

		if (GameEngineSingleton<GameEngineInAppPurchase>.Instance.ShouldShowInApps ())
			buttonRemoveAds.gameObject.SetActive (true);
		else
			buttonRemoveAds.gameObject.SetActive (false);

		labelWatchVideo.text = "+" + secondsOnVideoWatch + "sec";
		labelLemmings.text = string.Empty + game.lemmingsSaved + " / " + game.lemmingsRequired;

		imageStar.gameObject.SetActive (false);

		if (game.lemmingsSaved >= game.lemmingsRequired) {
			// Stars are only recorded when no video time bonus is active.
			if (GameEngineSingleton<PlayerProfile>.Instance.timeBonus == 0) {
				int stars = GameEngineSingleton<PlayerProfile>.Instance.GetLevelStars (Application.loadedLevelName);
				Debug.Log (string.Empty + game.timeLeft + string.Empty + game.timeGold + string.Empty + stars);

				// Gold is checked first, then silver, then bronze. A level's recorded rank, where
				// 1 is best and 0 is none, can only improve: silver needs a stored value of 0 or
				// at least 2, and bronze needs 0 or 3. For example, timeLeft 40 with timeGold 50
				// and timeSilver 30 on a level stored at 3 gives silver.
				if (game.timeLeft >= game.timeGold && (stars == 0 || stars >= 1)) {
					GameEngineSingleton<PlayerProfile>.Instance.SetLevelStars (Application.loadedLevelName, 1);
					imageStar.gameObject.SetActive (true);
					imageStar.sprite = spriteStarGold;
					AudioSource.PlayClipAtPoint (audioClipStars, Camera.main.transform.position);
					// A gold finish also hides the video button, since extra time is of no use to
					// it.
					buttonPlus.gameObject.SetActive (false);
					GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement (0);
					// The Gold event is logged only when an earlier silver or bronze is being
					// improved.
					if (stars > 1)
						GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent ("Gold", new Dictionary<string, object> () { { "Level", Application.loadedLevelName } });
				}
				else if (game.timeLeft >= game.timeSilver && (stars == 0 || stars >= 2)) {
					GameEngineSingleton<PlayerProfile>.Instance.SetLevelStars (Application.loadedLevelName, 2);
					imageStar.gameObject.SetActive (true);
					imageStar.sprite = spriteStarSilver;
					AudioSource.PlayClipAtPoint (audioClipStars, Camera.main.transform.position);
					if (stars > 2)
						GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent ("Silver", new Dictionary<string, object> () { { "Level", Application.loadedLevelName } });
				}
				else if (game.timeLeft >= game.timeBronze && (stars == 0 || stars >= 3)) {
					GameEngineSingleton<PlayerProfile>.Instance.SetLevelStars (Application.loadedLevelName, 3);
					imageStar.gameObject.SetActive (true);
					imageStar.sprite = spriteStarBronze;
					AudioSource.PlayClipAtPoint (audioClipStars, Camera.main.transform.position);
					// The Bronze event is logged only for a level's first star.
					if (stars == 0)
						GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent ("Bronze", new Dictionary<string, object> () { { "Level", Application.loadedLevelName } });
				}
			}

			labelText.text = "WELL DONE!";
			buttonContinue.gameObject.SetActive (true);
			GameEngineSingleton<PlayerProfile>.Instance.LevelUnlock (Application.loadedLevelName, false);
			labelScores.text = "SCORES";
		} else {
			// Reaching zero time only counts as "TIME'S UP!" when the level's timer is enabled.
			if (game.timeLeft <= 0.0f && !game.timeDisabled)
				labelText.text = "TIME'S UP!";
			else
				labelText.text = "INCOMPLETE";

			buttonContinue.gameObject.SetActive (false);
			labelScores.text = "MENU";
		}

		string levelName = Application.loadedLevelName;
		string levelReadableName = levelName.Replace ("_", " ");
		labelLevel.text = levelReadableName;

		int starsGold, starsSilver, starsBronze, levelsWithStars;
		GameEngineSingleton<PlayerProfile>.Instance.GetAllLevelStars (out starsGold, out starsSilver, out starsBronze, out levelsWithStars);
		Debug.Log ("MenuSummary: Level Stats " + starsGold + " " + starsSilver + " " + starsBronze + " " + levelsWithStars + " " + (Application.levelCount - 1));

		// Both achievements compare a count against the scene count minus one, so they need stars
		// on that many levels.
		if (levelsWithStars == Application.levelCount - 1)
			GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement (4);
		if (starsGold == Application.levelCount - 1)
			GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement (3);

		// The gold, silver and bronze totals go to leaderboards 0, 1 and 2 in that order.
		GameEngineSingleton<GameEngineGameCenter>.Instance.SubmitScore (starsGold, 0);
		GameEngineSingleton<GameEngineGameCenter>.Instance.SubmitScore (starsSilver, 1);
		GameEngineSingleton<GameEngineGameCenter>.Instance.SubmitScore (starsBronze, 2);

		GameEngineSingleton<GameEngine>.Instance.AskToRateApp (false);
	}

	//
	// Public
	//
	public void OnRetryClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
		MenuManager menuManager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
		menuManager.ShowMenu (null, true, -1.0f);
		// The 0.8 s delay lets the menus hide before the camera animation starts; the scene itself
		// loads in OnMenuClosed.
		Invoke ("MoveCamera", 0.8f);
	}

	public void MoveCamera()
	{
		Camera.main.GetComponent<Animator> ().Play ("LevelEnd");
	}

	/// <summary>
	/// backToMain is set only through OnContinueClicked; Retry leaves it false, so the current
	/// scene reloads.
	/// </summary>
	public override void OnMenuClosed()
	{
		base.OnMenuClosed ();

		if (backToMain)
			Application.LoadLevel ("Menu");
		else
			Application.LoadLevel (Application.loadedLevelName);
	}

	/// <summary>
	/// These profile fields tell the main menu to return to level selection and which level was
	/// last played.
	/// </summary>
	public void OnContinueClicked()
	{
		backToMain = true;
		GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
		GameEngineSingleton<PlayerProfile>.Instance.lastPlayedLevel = Application.loadedLevelName;
		GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = "MenuLevel";
		GameEngineSingleton<PlayerProfile>.Instance.returnedFromGame = true;
		MenuManager menuManager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
		menuManager.ShowMenu (null, true, -1.0f);
		Invoke ("MoveCamera", 0.8f);
	}

	/// <summary>
	/// A failed level has no scores to show, so the button, which reads "MENU" in that case, acts
	/// as Continue.
	/// </summary>
	public void OnScoresClicked()
	{
		if (game.lemmingsSaved >= game.lemmingsRequired) {
			GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
			GameEngineSingleton<GameEngineGameCenter>.Instance.ShowLeaderboards ();
		} else {
			OnContinueClicked ();
		}
	}

	public void OnVideoClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
		GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo (OnVideoWatched);
	}

	public void OnVideoWatched()
	{
		GameEngineSingleton<PlayerProfile>.Instance.timeBonus += secondsOnVideoWatch;
		// The label shows the total after the next video; for example, 30 seconds per video after
		// one watch sets timeBonus to 30 and shows "+60sec".
		labelWatchVideo.text = "+" + (GameEngineSingleton<PlayerProfile>.Instance.timeBonus + secondsOnVideoWatch) + "sec";
	}

	public void OnRemoveAdsClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
		// Buys the first in-app product listed in the build configuration.
		GameEngineSingleton<GameEngineInAppPurchase>.Instance.PurchaseProduct (GameEngine.buildConfiguration.inAppProducts[0].identifier);
	}
}
