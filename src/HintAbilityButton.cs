/*
 * Highlights one ability button at start and waits for the player to select it. Once the panel's
 * active button is that one, it removes the highlight and unpauses the linked spawner and
 * activates the linked object, each if set. It then deactivates itself so the check stops.
 */
using UnityEngine;

public class HintAbilityButton : MonoBehaviour
{
    public AbilityButton button;
    private Global global;

    public GameObject objectToActivate = null;

    public Spawner spawnerToUnPause = null;

    void Start()
    {
        global = GameObject.Find("Global").GetComponent<Global>();
        global.abilityPanel.HintButton(button, true);
    }
	
	void Update ()
    {
        if(global.abilityPanel.activeAbilityButton == button)
        {
            global.abilityPanel.HintButton(button, false);

            if(spawnerToUnPause != null)
                spawnerToUnPause.paused = false;
            
            if(objectToActivate != null)
                objectToActivate.SetActive(true);

            gameObject.SetActive(false);
        }
    }
}
