/*
 * Gives the game one place to read input: Rewired players for buttons and axes, Unity Input for
 * mouse and touch, and the UI EventSystem for the current selection. Rewired setup is lazy. Every
 * query first goes through RewiredIsReady, which on the first call after Rewired is ready caches
 * the players, attaches the controller events and applies the build's mouse and keyboard settings.
 * A scene load resets that state so the next query sets it up again. Update also tracks which
 * object was selected during the current frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using Rewired;

[Prefab]
public class GameEngineInput : GameEngineSingleton<GameEngineInput> {
	public bool forceDisabledRewiredControllers = false;

	private bool rewiredInitialized;
	/// <summary>
	/// Static callbacks that outside code sets; they are raised when Rewired reports a controller
	/// being connected or removed, and once after each lazy setup.
	/// </summary>
	public static Action onControllerConnected;
	public static Action onControllerDisconnected;
	public static Action onControllerConfigure;

	private Player[] players;
	private int playersCount;

	/// <summary>
	/// Holds the newly selected object for exactly one frame after the selection changes; on every
	/// other frame it is null.
	/// </summary>
	public GameObject justSelectedGameObject;
	private GameObject lastSelectedGameObject;

	/// <summary>
	/// Clears the cached players and the setup flag, so the next RewiredIsReady call fetches the
	/// players again for the new scene.
	/// </summary>
	public void OnLevelWasLoaded(int level) {
		for (int i = 0; i < playersCount; i++)
			players[i] = null;
		rewiredInitialized = false;
		Debug.Log("GameEngineInput: Scene reload, reinitialize input");
	}

	/// <summary>
	/// Returns false while Rewired is forced off or not yet ready; setup happens at most once per
	/// scene, on the first call that finds Rewired ready.
	/// </summary>
	private bool RewiredIsReady() {
		if (forceDisabledRewiredControllers)
			return false;

		if (ReInput.isReady == false)
			return false;
		
		if (!rewiredInitialized) {
			playersCount = ReInput.players.playerCount;
			players = new Rewired.Player[playersCount];
			// The handlers are removed before being added because setup runs again after each
			// scene load, and adding them twice would run each handler twice per controller event.
			ReInput.ControllerConnectedEvent -= OnControllerConnected;
			ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
			ReInput.ControllerConnectedEvent += OnControllerConnected;
			ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
			rewiredInitialized = true;
			InitializeAllPlayers();
			OnControllerConfigure();
		}

		return true;
	}

	/// <summary>
	/// Fetches the player only if the slot is empty, then turns off the mouse or keyboard maps that
	/// the build configuration does not support.
	/// </summary>
	private void InitializePlayer(int playerId) {
		if (players[playerId] == null)
			players[playerId] = ReInput.players.GetPlayer(playerId);

		if (players[playerId] != null) {
			var buildCfg = GameEngine.buildConfiguration;
			if (!buildCfg.mouseSupported)
				players[playerId].controllers.maps.SetAllMapsEnabled(false, ControllerType.Mouse);

			if (!buildCfg.keyboardSupported)
				players[playerId].controllers.maps.SetAllMapsEnabled(false, ControllerType.Keyboard);
		}
	}

	private void InitializeAllPlayers() {
		for (int i = 0; i < ReInput.players.playerCount; i++)
			InitializePlayer(i);
	}

	private void OnControllerConnected(ControllerStatusChangedEventArgs args) {
		Debug.Log("GameEngineInput: Controller connected");

		// Every player is set up again on each connect or disconnect, so a newly assigned
		// controller also has the build's mouse and keyboard maps applied.
		InitializeAllPlayers();

		if (onControllerConnected != null)
			onControllerConnected();
	}

	private void OnControllerDisconnected(ControllerStatusChangedEventArgs args) {
		Debug.Log("GameEngineInput: Controller disconnected");

		InitializeAllPlayers();

		if (onControllerDisconnected != null)
			onControllerDisconnected();
	}
	
	private void OnControllerConfigure() {
		if (onControllerConfigure != null)
			onControllerConfigure();
	}


	public void Awake() {
		RewiredIsReady();
	}

	public bool IsReady() {
		return RewiredIsReady();
	}

	public GameObject selectedGameObject {
		get {
			if (EventSystem.current != null)
				return EventSystem.current.currentSelectedGameObject;
			return null;
		}
		set {
			Select(value);
		}
	}
	
	/// <summary>
	/// With nextFrame set, a coroutine waits one frame before selecting.
	/// </summary>
	public void Select(GameObject gameObject, bool nextFrame = false) {
		if (nextFrame) {
			StartCoroutine(DoSelect(gameObject));
		} else {
			SelectObject_(gameObject);
		}
	}
	
	private void SelectObject_(GameObject gameObject) {
		// The selection is cleared first so that selecting an object that is already selected
		// still produces a fresh deselect and select.
		EventSystem.current.SetSelectedGameObject(null);
		EventSystem.current.SetSelectedGameObject(gameObject);
	}

	/// <summary>
	/// Selects the first candidate that is non-null, active in the hierarchy and not a disabled
	/// Button; if none qualifies, the selection stays unchanged.
	/// </summary>
	public void SelectObject(params GameObject[] objects) {
		for (int i = 0; i < objects.Length; i++) {
			if (objects[i] == null)
				continue;
			if (!objects[i].activeInHierarchy)
				continue;
			if (objects[i].GetComponent<UnityEngine.UI.Button>() != null && !objects[i].GetComponent<UnityEngine.UI.Button>().interactable)
				continue;
			
			SelectObject_(objects[i]);
			return;
		}
	}
	
	public bool IsObjectSelected(GameObject gameObject, bool includeChildren = false) {
		if (EventSystem.current.currentSelectedGameObject == null)
			return false;
		if (!includeChildren) {
			if (EventSystem.current.currentSelectedGameObject == gameObject)
				return true;
		} else {
			// IsChildOf is also true for the object's own transform, so this matches the object
			// itself or any of its descendants.
			if (EventSystem.current.currentSelectedGameObject == gameObject || EventSystem.current.currentSelectedGameObject.transform.IsChildOf(gameObject.transform))
				return true;
		}
		return false;
	}
	
	private IEnumerator DoSelect(GameObject gameObject) {
		yield return null;
		
		EventSystem.current.SetSelectedGameObject(null);
		EventSystem.current.SetSelectedGameObject(gameObject);
		
		yield return null;
	}
	
	public void SendNavigationEvents(bool send) {
		EventSystem.current.sendNavigationEvents = send;
	}
	


	public bool IsControllerConnected() {
		if (!RewiredIsReady())
			return false;
		if (ReInput.controllers == null || ReInput.controllers.joystickCount <= 0)
			return false;
		return true;
	}

	public int ConnectedControllersCount() {
		if (!IsControllerConnected())
			return 0;
		return ReInput.controllers.joystickCount;
	}

	public int PlayersCount() {
		return playersCount;
	}

	public bool PlayerHasControllerAssigned(int playerIndex) {
		if (!RewiredIsReady())
			return false;
		if (playerIndex >= playersCount)
			return false;
		return players[playerIndex].controllers.joystickCount > 0;
	}
	
	public bool IsKeyboardConnected() {
		return false;
	}
	
	public string GetControllerName() {
		if (!IsControllerConnected())
			return null;
		var names = ReInput.controllers.GetJoystickNames();
		if (names == null)
			return null;
		if (names.Length == 0)
			return null;
		Debug.Log("joystick '"+names[0]+"'");
		return names[0];
	}
	
	/// <summary>
	/// Trace: when the selection changes from null to A, justSelectedGameObject becomes A. On the
	/// next frame the selection still equals A, so it is set back to null. After that it stays null
	/// because A also equals lastSelectedGameObject.
	/// </summary>
	public void Update() {
		if (selectedGameObject != justSelectedGameObject) {
			if (selectedGameObject != lastSelectedGameObject) {
				// Selection has changed
				justSelectedGameObject = selectedGameObject;
			}
		} else {
			justSelectedGameObject = null;
		}
		lastSelectedGameObject = selectedGameObject;

		// Called each frame only so that RewiredIsReady runs, which performs the lazy setup as
		// soon as Rewired becomes ready.
		IsControllerConnected();
	}
	
	

	public bool GetMouseButton(int button) {
		return Input.GetMouseButton(button);
	}

	public bool GetMouseButtonUp(int button) {
		return Input.GetMouseButtonUp(button);
	}
	
	public bool GetMouseButtonDown(int button) {
		return Input.GetMouseButtonDown(button);
	}

	public Touch[] touches { get {
			return Input.touches;
		}
	}

	public Vector2 mousePosition { get {
			return Input.mousePosition;
		}
	}
	
	public int touchCount { get {
			return Input.touchCount;
		}
	}
	
	public bool hasTouch { get {
			var buildCfg = GameEngine.buildConfiguration;
			bool hasTouchCfg = buildCfg.touchSupported;
			// On Android TV touch is reported as unavailable whatever the build configuration
			// says.
			if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV())
				return false;
			
			return hasTouchCfg;
		}
	}
	
	public bool hasMouse { get {
			return GameEngine.buildConfiguration.mouseSupported;
		}
	}

	public bool hasKeyboard { get {
			return GameEngine.buildConfiguration.keyboardSupported;
		}
	}

	public float GetAxis(string axis, int playerId = 0) {
		if (!RewiredIsReady())
			return 0;
		// A player id outside 0 to playersCount-1 gives 0 rather than an error.
		if (playerId >= 0 && playerId < playersCount)
			return players[playerId].GetAxis(axis);
		
		return 0;
	}

	public bool GetButton(string button, int playerId = 0) {
		if (!RewiredIsReady())
			return false;

		bool buttonPressed = false;
		// A player id of -1 means any player: the results of all players are ORed together. Any
		// other id is used to index the players array directly.
		if (playerId == -1) {
			for (int i = 0; i < playersCount; i++)
				buttonPressed |= players[i].GetButton(button);
		} else {
			buttonPressed = players[playerId].GetButton(button);
		}
		
		return buttonPressed;
	}
	
	public bool GetButtonUp(string button, int playerId = 0) {
		if (!RewiredIsReady())
			return false;
		
		bool buttonPressed = false;
		if (playerId == -1) {
			for (int i = 0; i < playersCount; i++)
				buttonPressed |= players[i].GetButtonUp(button);
		} else {
			buttonPressed = players[playerId].GetButtonUp(button);
		}
		
		return buttonPressed;
	}

	public bool GetButtonDown(string button, int playerId = 0) {
		if (!RewiredIsReady())
			return false;
		
		bool buttonPressed = false;
		if (playerId == -1) {
			for (int i = 0; i < playersCount; i++)
				buttonPressed |= players[i].GetButtonDown(button);
		} else {
			buttonPressed = players[playerId].GetButtonDown(button);
		}
		
		return buttonPressed;
	}
	
	
	public bool GetNegativeButton(string button, int playerId = 0) {
		if (!RewiredIsReady())
			return false;

		bool buttonPressed = false;
		if (playerId == -1) {
			for (int i = 0; i < playersCount; i++)
				buttonPressed |= players[i].GetNegativeButton(button);
		} else {
			buttonPressed = players[playerId].GetNegativeButton(button);
		}
		
		return buttonPressed;
	}

	public bool GetNegativeButtonUp(string button, int playerId = 0) {
		if (!RewiredIsReady())
			return false;
		
		bool buttonPressed = false;
		if (playerId == -1) {
			for (int i = 0; i < playersCount; i++)
				buttonPressed |= players[i].GetNegativeButtonUp(button);
		} else {
			buttonPressed = players[playerId].GetNegativeButtonUp(button);
		}
		
		return buttonPressed;
	}
	
	public bool GetNegativeButtonDown(string button, int playerId = 0) {
		if (!RewiredIsReady())
			return false;
		
		bool buttonPressed = false;
		if (playerId == -1) {
			for (int i = 0; i < playersCount; i++)
				buttonPressed |= players[i].GetNegativeButtonDown(button);
		} else {
			buttonPressed = players[playerId].GetNegativeButtonDown(button);
		}
		
		return buttonPressed;
	}


	/// <summary>
	/// Turns on or off the joystick maps with the given category and layout for one player.
	/// </summary>
	public void EnableLayoutForJoystick(int categoryId, int layoutId, bool enable, int playerId = 0) {
		if (!RewiredIsReady())
			return;
		players[playerId].controllers.maps.SetMapsEnabled(enable, ControllerType.Joystick, categoryId, layoutId);
	}
}
