/*
 * Makes an object a one-shot explosive: the first DoExplode spawns the explosion prefab one unit
 * above it, removes that effect after five seconds and destroys the object, and later calls return
 * at once.
 */
using UnityEngine;

public class Explodable : MonoBehaviour
{
    public GameObject prefabExplosion;
    public bool exploded;

    public void DoExplode()
    {
        if(exploded)
            return;

        exploded = true;

        Vector3 extraPosition = new Vector3(0, 1, 0);
        GameObject explosion = (GameObject) Instantiate(prefabExplosion, transform.position + extraPosition, Quaternion.identity);
        Destroy(explosion, 5f);
        
        Destroy(gameObject);
    }
}
