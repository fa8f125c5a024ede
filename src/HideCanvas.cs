/*
 * Stops the CanvasGroup's Animator, then fades the group out at one alpha unit per second and
 * deactivates it below 0.05, so a fully opaque group disappears in just under a second.
 */
using UnityEngine;

public class HideCanvas : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    void Start()
    {
        canvasGroup.GetComponent<Animator>().Stop();
    }
	
	void Update ()
    {
        canvasGroup.alpha -= 1.0f * Time.deltaTime;

        if(canvasGroup.alpha < 0.05f)
        {
            canvasGroup.gameObject.SetActive(false);
        }
	}
}
