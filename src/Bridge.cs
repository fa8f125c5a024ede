/*
 * Lets lemmings pass up through a bridge from below and still stand on it from above. A trigger
 * around the bridge switches collision with the solid box on or off for each lemming by its height
 * on entry, and it records which colliders are ignored so other code can query them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bridge : MonoBehaviour
{
	public LayerMask collisionMask;
	public Collider colliderTrigger;
	public BoxCollider colliderBox;
	public float colliderBoxHeight;
	
	List<Collider> ignoredLemmingColliders;

	void Start ()
	{
		// Uses only this object's own local Y scale, so a scaled parent would leave the stored
		// height different from the box's height in the world.
		colliderBoxHeight = colliderBox.size.y * transform.localScale.y;
		ignoredLemmingColliders = new List<Collider> ();
	}
	void Update ()
	{

	}
	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Lemming") {
			// A lemming more than 0.03 below the box's bottom edge is coming from underneath; with
			// a height of 0.2 and a centre at y 1.0, that means any y below 0.87.
			if(other.gameObject.transform.position.y < colliderBox.transform.position.y - colliderBoxHeight/2.0f - 0.03f) {
				Physics.IgnoreCollision(other, colliderBox, true);
				ignoredLemmingColliders.Add(other);
			}
			else {
				Physics.IgnoreCollision(other, colliderBox, false);
				ignoredLemmingColliders.Remove(other);
			}
		}
	}
	/// <summary>
	/// Leaving the trigger re-enables collisions with the bridge.
	/// </summary>
	public void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "Lemming") {
			Physics.IgnoreCollision(other, colliderBox, false);
			ignoredLemmingColliders.Remove(other);
		}
	}
	public void OnCollisionEnter(Collision other)
	{
	}

	//
	// Public
	//
	public bool IsLemmingColliderIgnored(Collider collider)
	{
		// True only while a lemming that entered from below is still inside the trigger.
		return ignoredLemmingColliders.Contains (collider);
	}
}
