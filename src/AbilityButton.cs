/*
 * Drives one ability button in the in-game panel, keeping a remaining-use count, its visual state
 * and its toggle or one-shot mode. Awake finds the "Game" object, takes the starting count for its
 * ability from it, and hides the button when Nuke or Speed is disabled. A click passes through
 * AbilityPanel, which forwards the choice to Game, and UseAbility is what spends a use.
 * UpdateAppereance reads the panel's activeAbilityButton, so the panel must be assigned before a
 * click or a use.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityButton : MonoBehaviour
{
	public Ability ability;
	public AbilityPanel abilityPanel;

	public Image imageAbility;
	public Text labelCounter;
	/// <summary>
	/// Nuke and Speed start at 1 and are never decremented, so they stay usable; every other
	/// ability stops at 0.
	/// </summary>
	public int countLeft;
	/// <summary>
	/// Kept in step with countLeft by AddCountAbility only; other writers of countLeft leave it
	/// untouched.
	/// </summary>
	public bool isAvailable;

	public Image imageHint;

	public bool isToggle = false;
	public bool isOneShot = false;
	public bool isActive = false;

	Game game;
	
	//
	// Private
	//

	void AddCountAbility(int value)
	{
		if (value > 0) {
			isAvailable = true;
			countLeft = value;
		} else {
			isAvailable = false;
			countLeft = 0;
		}

		UpdateCounter();
	}
	void UpdateCounter()
	{
		labelCounter.text = string.Empty + countLeft;
		UpdateAppereance ();
	}
	/// <summary>
	/// Returns true when a use is allowed. Nuke and Speed succeed without spending, so any count
	/// above 0 lets them fire repeatedly.
	/// </summary>
	public bool UseAbility()
	{
		if (countLeft > 0) {

			if(ability!=Ability.Nuke && ability!=Ability.Speed)
				--countLeft;

			UpdateCounter();

			return true;
		}
		return false;
	}

	/// <summary>
	/// Zero or fewer uses fade the button to 30% alpha; otherwise it turns reddish when it is the
	/// panel's active selection or an active toggle or one-shot, and white in every other case.
	/// </summary>
	public void UpdateAppereance()
	{
		if (countLeft <= 0) {
			GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, 0.3f);
		} else {
			if(abilityPanel.activeAbilityButton == this || (isActive && isOneShot) || (isActive && isToggle)) {
				GetComponent<Image> ().color = new Color32 (197, 113, 113, 255);
			} else {
				GetComponent<Image> ().color = Color.white;
			}
		}
	}

	//
	// MonoBehaviour
	//
	void Awake()
	{
		if(imageHint!=null)
			imageHint.gameObject.SetActive(false);

		game = GameObject.Find ("Game").GetComponent<Game> ();

		switch (ability) {
		case Ability.Blocker:
			// Only Blocker can start with its hint showing; imageHint must be set for it when this
			// flag is on.
			if(game.hintAbilityBlocker) 
				imageHint.gameObject.SetActive(true);

			AddCountAbility(game.abilityBlocker);
			break;
		case Ability.Bridge:
			AddCountAbility(game.abilityBridge);
			break;
		case Ability.Explode:
			AddCountAbility(game.abilityExplode);
			break;
		case Ability.Nuke:

			if(game.disableNuke) {
				gameObject.SetActive(false);
			}
			else
			{
				// A fixed count of 1 only makes the button clickable, since its uses are never
				// spent and the counter label is hidden.
				AddCountAbility(1);//not in use currently
				labelCounter.gameObject.SetActive(false);//so lets disable label counter
			}

			break;
		case Ability.Speed:

			if(game.disableSpeed) {
				gameObject.SetActive(false);
			}
			else
			{
				AddCountAbility(1);//not in use currently
				labelCounter.gameObject.SetActive(false);//so lets disable label counter
			}
			
			break;
		case Ability.Bomb:
			AddCountAbility(game.abilityBomb);
			break;
		case Ability.Rush:
			AddCountAbility(game.abilityRush);
			break;
		case Ability.Jump:
			AddCountAbility(game.abilityJump);
			break;
		}

		UpdateAppereance ();
	}

	/// <summary>
	/// The checks run in order: a paused game ignores the click, an empty button ignores it, and
	/// while another button holds the hint lock it is refused.
	/// </summary>
	public virtual void OnClicked()
	{
		if (game.isPaused)
			return;

		if (countLeft > 0) {
			if (abilityPanel.activeHintAbilityButton != null && abilityPanel.activeHintAbilityButton != this)
				return;

			// we can click this button
			GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
			if (GetComponent<Animator>() != null && abilityPanel.activeAbilityButton != this) {
				GetComponent<Animator>().Play("Highlighted");
			}
			// The panel and Game are told before isActive changes, so a toggle's handlers still
			// see its previous state.
			abilityPanel.OnAbilityButtonClicked(this);

			if(isToggle)
			{
				isActive = !isActive;
				UpdateAppereance();
			}
			else if(isOneShot)
			{
				isActive = true;
				UpdateAppereance();
			}
			else
			{
				isActive = false;
			}
		}
	}

	void Update()
	{

	}

	public void UnSelect()
	{
		UpdateAppereance ();
	}

	public void Select()
	{
		UpdateAppereance ();
	}
}
