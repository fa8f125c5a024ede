/*
 * A level-select button that reads its level from its GameObject name, shows the level's star and
 * fades the button while the level is locked. Clicking an unlocked level loads it through
 * MenuGameMode. Clicking a locked level can open a dialog offering rewarded videos, and each video
 * watched counts toward unlocking.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonLevel : MonoBehaviour {

	public Text labelReadableName;
	public MenuGameMode menuLevel;
	public string levelName;
	public string levelReadableName;
	public int levelIndex;

	public Image star;
	public Sprite spriteStarGold;
	public Sprite spriteStarSilver;
	public Sprite spriteStarBronze;

	public Dialog prefabDialog;

	public int requiredVideos;

	void Awake()
	{
		// The name must end in an integer, or int.Parse throws; for example, "ButtonLevel7" gives
		// "Level_7", "Level 7", index 7 and the label "LEVEL\n7".
		levelName = gameObject.name.Replace ("ButtonLevel", "Level_");
		levelReadableName = levelName.Replace ("_", " ");
		levelIndex = int.Parse (levelName.Replace ("Level_", string.Empty));
		labelReadableName.text = "LEVEL\n" + gameObject.name.Replace ("ButtonLevel", string.Empty);

		UpdateAppearance ();
	}

	void UpdateAppearance()
	{
		star.gameObject.SetActive (false);

		if (GameEngineSingleton<PlayerProfile>.Instance.IsLevelUnlocked (levelName)) {
			int stars = GameEngineSingleton<PlayerProfile>.Instance.GetLevelStars(levelName);
			// Fewer stars is better here: 1 is gold, 2 silver and 3 bronze, and any other value
			// shows no star.
			switch (stars) {
			case 1:
				star.gameObject.SetActive(true);
				star.sprite = spriteStarGold;
				break;
			case 2:
				star.gameObject.SetActive(true);
				star.sprite = spriteStarSilver;
				break;
			case 3:
				star.gameObject.SetActive(true);
				star.sprite = spriteStarBronze;
				break;
			}

			// set alpha
			Color color = GetComponent<Image>().color;
			color.a = 1.0f;
			GetComponent<Image>().color = color;
		} else {
			// set alpha
			Color color = GetComponent<Image>().color;
			color.a = 0.3f;
			GetComponent<Image>().color = color;
		}
	}

	void Update()
	{
	}

	//
	// Public
	//
	public void OnClicked()
	{
		if (GameEngineSingleton<PlayerProfile>.Instance.IsLevelUnlocked (levelName)) {
			GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
			menuLevel.LoadLevel (levelName, levelReadableName, levelIndex);
		}
		else {
			// The unlock offer appears only when app config allows it (default true) and levels 2
			// and 3 are already unlocked; otherwise a locked click does nothing.
			if(GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool("Game/AllowLevelUnlock", true) && 
			   GameEngineSingleton<PlayerProfile>.Instance.IsLevelUnlocked("Level_2") &&
			   GameEngineSingleton<PlayerProfile>.Instance.IsLevelUnlocked("Level_3"))
			{
				// Videos still needed, never shown as fewer than 1; for example, with 3 required
				// and 1 watched the button reads "Watch 2 Videos".
				int reqVid = requiredVideos - GameEngineSingleton<PlayerProfile>.Instance.VideoWatchCountForLevel(levelName);
				if(reqVid<1)
					reqVid = 1;

				MenuManager menuManager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
				Dialog dialog = (Instantiate(prefabDialog.gameObject, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<Dialog>();
				dialog.labelHeader.text = "UNLOCK LEVEL NOW?";
				dialog.labelButtonLeft.text = "Cancel";
				dialog.labelButtonRight.text = "Watch " + reqVid + " Video" + (reqVid>1 ? "s" : string.Empty);
				dialog.labelTitle.text = "This level will unlock once the previous level is completed.";
				dialog.labelText.text = "If you want to play it right now you can unlock it by watching videos";
				dialog.onRightButton = OnWatchVideo;
				menuManager.PushMenu(dialog);
			}
		}
	}

	/// <summary>
	/// Called back by the ad system after a rewarded video; the level unlocks once the stored count
	/// reaches requiredVideos, and the button repaints either way.
	/// </summary>
	public void OnVideoWatched()
	{
		GameEngineSingleton<PlayerProfile>.Instance.IncVideoWatchCountForLevel (levelName);

		if(GameEngineSingleton<PlayerProfile>.Instance.VideoWatchCountForLevel(levelName)>=requiredVideos)
		{
			GameEngineSingleton<PlayerProfile>.Instance.LevelUnlock(levelName, true);
			menuLevel.OnLevelUnlocked();
		}

		UpdateAppearance ();
	}
	public void OnWatchVideo()
	{
		GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo (OnVideoWatched);
	}
}
