/*
 * Calls a UnityEvent when any of the configured Rewired buttons is pressed by any player, checking
 * once per frame from Update. Before checking, it requires the object to be selected and its
 * parent menu to be interactable, on top, not covered by the newsfeed and not popped this frame,
 * as the flags direct.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEngineKeyHandler : MonoBehaviour {
	public bool onlyIfSelected = true;
	public bool onlyIfMenuIsInteractable = true;
	public bool onlyIfMenuIsTopLevel = true;
	public bool clickSound;
	public string[] keys;
	public UnityEvent onKeyDown;
	private GameEngineMenu menu;
	private CanvasGroup menuCanvasGroup;
	private GameEngineMenuManager menuManager;

	/// <summary>
	/// Set only when the build has no keyboard and one key is "UICancel", so that Escape, which
	/// Android sends for its back key, also fires the event.
	/// </summary>
	private bool checkAndroidBackKey;
	void Awake() {
		menuManager = GameObject.Find("MenuManager").GetComponent<GameEngineMenuManager>();
		menu = GetComponentInParent<GameEngineMenu>();
		if (menu != null)
			menuCanvasGroup = menu.GetComponent<CanvasGroup>();

		if (!GameEngine.buildConfiguration.keyboardSupported) {
			foreach(var key in keys) {
				if (key == "UICancel")
					checkAndroidBackKey = true;
			}
		}
	}

	void Check() {
		if (onlyIfSelected)
			if (!GameEngineSingleton<GameEngineInput>.Instance.IsObjectSelected(gameObject))
				return;
		// The menu's interactable state is checked when either flag is set, so a top-level-only
		// handler also waits for its menu to be interactable.
		if (onlyIfMenuIsInteractable || onlyIfMenuIsTopLevel)
			if (menuCanvasGroup != null)
				if (!menuCanvasGroup.interactable)
					return;
		if (onlyIfMenuIsTopLevel) {
			if ((menu != null && menuManager.CurrentMenu != menu) || GameEngineNewsfeed.Instance.isShowing)
				return;
		}
		if (onlyIfMenuIsInteractable)
			if (menu && menu.menuPopedInThisFrame)
				return;

		bool keyPressed = false;
		// Each matching key invokes the event separately, so two keys pressed in the same frame
		// fire it twice.
		foreach(var key in keys) {
			if (GameEngineInput.Instance.GetButtonDown(key, -1)) {
				keyPressed = true;
				onKeyDown.Invoke();
				if (clickSound)
					GameEngineAudio.Instance.Click();
			}
		}
		// Escape is checked only when no configured key fired this frame, which prevents a double
		// invoke.
		if (!keyPressed && checkAndroidBackKey) {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				onKeyDown.Invoke();
				if (clickSound)
					GameEngineAudio.Instance.Click();
			}
		}
	}
	
	void Update() {
		Check();
	}
}
