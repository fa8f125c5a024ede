/*
 * Holds the ability buttons and tracks which one is currently selected and which one is
 * hint-locked. Toggle and one-shot buttons go straight to Game without becoming the selection,
 * while ordinary buttons replace the previous selection and repaint both buttons.
 */
using UnityEngine;

public class AbilityPanel : MonoBehaviour {

	//control
	public AbilityButton activeAbilityButton;
	/// <summary>
	/// While set, clicks on any other button leave it unselected and hide it from Game.
	/// </summary>
	public AbilityButton activeHintAbilityButton;
	public AbilityButton[] abilityButtons;

	Game game;

	void Awake () {
		// store components
		game = GameObject.Find ("Game").GetComponent<Game> ();

		activeAbilityButton = null;
	}

	/// <summary>
	/// Setting countLeft to 0 fades the other buttons and makes their OnClicked ignore input, but
	/// their isAvailable flags keep their old values.
	/// </summary>
	public void LockAllButtonsExcept(AbilityButton button)
	{
		foreach (AbilityButton otherButton in abilityButtons) {
			if(otherButton!=button)
			{
				otherButton.countLeft = 0;
				otherButton.UpdateAppereance();
			}
		}
	}

	//
	// Public
	//
	public void OnAbilityButtonClicked(AbilityButton abilityButton)
	{
		AbilityButton previousAbilityButton = activeAbilityButton;

		if (abilityButton.isToggle || abilityButton.isOneShot) {
			game.OnAbilitySelected (abilityButton);
			return;
		}

		// store new ability
		activeAbilityButton = abilityButton;

		// update appereance of old ability button
		if (previousAbilityButton != null && previousAbilityButton != activeAbilityButton)
			previousAbilityButton.UnSelect ();

		// The new button has already been stored as active and the old one repainted before this
		// return, so the hint-locked path only skips the select and the notification to Game.
		if (activeHintAbilityButton != null && abilityButton != activeHintAbilityButton)
			return;

		// update appereance of new ability button
		if (activeAbilityButton != null)
			activeAbilityButton.Select ();

		// let game know about ability selection
		game.OnAbilitySelected (activeAbilityButton);
	}

	/// <summary>
	/// Turning a hint on makes this button the only clickable one; turning it off clears the lock
	/// even if a different button held it.
	/// </summary>
	public void HintButton(AbilityButton button, bool hint)
	{
		button.imageHint.gameObject.SetActive (hint);

		if (hint)
			activeHintAbilityButton = button;
		else
			activeHintAbilityButton = null;
	}
}
