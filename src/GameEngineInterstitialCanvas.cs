using UnityEngine;

public class GameEngineInterstitialCanvas : MonoBehaviour {
	private GameObject lastSelectedGameObject;
	private bool wasInteractable;
	
	public void Awake() { 
		lastSelectedGameObject = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;
		Debug.Log("GameEngineInterstitialCanvas: Show debug interstitial");
		GameEngineSingleton<GameEngineAds>.Instance.lastInterstitialAd = System.DateTime.Now;
		AudioListener.volume = 0;
		GameEngineSingleton<GameEngineAds>.Instance.WillShowInterstitial();

		// The previous value is saved so that OnClick restores it, which keeps a menu disabled if
		// it was already disabled.
		wasInteractable = GameEngineMenuManager.globalMenuManager().CurrentMenu.GetComponent<CanvasGroup>().interactable;
		GameEngineMenuManager.globalMenuManager().CurrentMenu.GetComponent<CanvasGroup>().interactable = false;
	}
	
	public void OnClick() {
		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = lastSelectedGameObject;
		// Each link is null-checked here because the menu may have changed while the ad was on
		// screen.
		if (GameEngineMenuManager.globalMenuManager() != null && GameEngineMenuManager.globalMenuManager().CurrentMenu != null && GameEngineMenuManager.globalMenuManager().CurrentMenu.GetComponent<CanvasGroup>() != null)
			GameEngineMenuManager.globalMenuManager().CurrentMenu.GetComponent<CanvasGroup>().interactable = wasInteractable;

		AudioListener.volume = 1;
		GameEngineSingleton<GameEngineAds>.Instance.lastInterstitialAd = System.DateTime.Now;
		GameEngineSingleton<GameEngineAds>.Instance.WillHideInterstitial();
		GameObject.Destroy(gameObject);
	}
}
