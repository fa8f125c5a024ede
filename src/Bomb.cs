/*
 * A thrown bomb that counts down after Arm and then blows up everything tagged "Explodable" or
 * "Lemming" within a short radius. Arm resets and starts the timer, Update counts it down, and
 * Detonate hides the bomb, spawns the effect, applies damage and schedules its own destruction.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{

	/// <summary>
	/// Distances must be strictly below this value to count as hit, so an object exactly 1.5 units
	/// away survives.
	/// </summary>
	const float kBombAffectRadius = 1.5f;

	public Rigidbody body;
	public bool isArmed;
	float timeBeforeExplode;
	bool isDetonated = false;
	public GameObject prefabExplosion;
	public AudioSource audioSource;
	public Collider collider;
	public AudioClip clipExplosion;
	
	void Start ()
	{
	}
	/// <summary>
	/// Gives a 3-second fuse; Arm calls this, so every arming restarts the full delay.
	/// </summary>
	void Reset()
	{
		isArmed = false;
		isDetonated = false;
		timeBeforeExplode = 3.0f;
	}
	void Update()
	{
		if(isArmed && !isDetonated) {
			timeBeforeExplode -= Time.deltaTime; 
			if(timeBeforeExplode<=0) {
				Detonate();
			}
		}
	}
	/// <summary>
	/// The collider and physics go on and off together: with the collider off, the body becomes
	/// kinematic and stops being moved by physics.
	/// </summary>
	public void EnableCollider(bool enable)
	{
		collider.enabled = enable;
		body.isKinematic = !enable;
	}
	void Detonate()
	{
		audioSource.Stop ();
		audioSource.loop = false;

		GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot (clipExplosion, false);
		
		// Deactivating the object stops its Update, so Detonate runs once even before isDetonated
		// is set further down.
		gameObject.SetActive (false);

		GameObject explosion = Instantiate(prefabExplosion, transform.position, Quaternion.identity) as GameObject;
		Destroy (explosion, 5.0f);

		GameObject[] explodableObjects = GameObject.FindGameObjectsWithTag ("Explodable");
		foreach (GameObject explodableObject in explodableObjects) {
			float dist = Vector3.Distance(transform.position, explodableObject.transform.position);
			if(dist<kBombAffectRadius) {
				Explodable explodable = explodableObject.GetComponent<Explodable>();
				if(explodable!=null)
					explodable.DoExplode();
			}
		}
		
		GameObject[] lemmingObjects = GameObject.FindGameObjectsWithTag ("Lemming");
		foreach (GameObject lemmingObject in lemmingObjects) {
			float dist = Vector3.Distance(transform.position, lemmingObject.transform.position);
			if(dist<kBombAffectRadius) {
				Lemming lemming = lemmingObject.GetComponent<Lemming>();
				if(lemming!=null)
					lemming.DoExplode();
			}
		}

		// The object stays in the scene for 2.5 s after the blast; the explosion effect is removed
		// separately after 5 s.
		Destroy(gameObject, 2.5f);
		isDetonated = true;
	}

	public void Arm()
	{
		Reset ();
		isArmed = true;

		audioSource.Play ();
	}

	public void Kick(Vector3 force)
	{
		body.AddForce (force);
	}
}
