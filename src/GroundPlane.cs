/*
 * Handles lemmings landing on the ground plane. Each lemming that enters the trigger and is not
 * yet marked as through the plane plays the impact clip at the camera and spawns an impact effect
 * just above the plane's height for two seconds. It then receives OnGrounded.
 */
using UnityEngine;

public class GroundPlane : MonoBehaviour
{
	public Transform groundImpactPrefab;
    public AudioClip audioClip;

    void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Lemming")
		{
            // The component is used unchecked, so every object tagged Lemming needs a Lemming
            // component.
            Lemming lemming = other.gameObject.GetComponent<Lemming>();
            if (!lemming.isThroughGroundPlane)
            {
                Vector3 position = other.gameObject.transform.position;

                AudioSource.PlayClipAtPoint(audioClip, Camera.main.transform.position);

                position.y = transform.position.y + 0.001f;
                GameObject groundImpact = Instantiate(groundImpactPrefab.gameObject, position, Quaternion.identity) as GameObject;
                Destroy(groundImpact, 2f);

                lemming.OnGrounded();
            }
        }
	}
}
