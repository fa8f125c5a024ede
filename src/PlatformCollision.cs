/*
 * Strips a mesh collider down to the triangles facing up (or down when topCollision is off) within
 * maxAngle of vertical. It runs once in Start, rebuilding the shared mesh in world-space
 * orientation, so later rotation of the object does not refilter it.
 */
using UnityEngine;
using System.Collections.Generic;
 
[RequireComponent(typeof(MeshCollider))]
public class PlatformCollision : MonoBehaviour {
  //Only collide with top side of platforms by default
  public bool topCollision = true;
  public float maxAngle = 45f;
 
  void Start ()
  {
    // With the default 45°, the cosine is about 0.707, so a triangle is kept only when its
    // normal's dot with up exceeds that.
    float cosAngle = Mathf.Cos(maxAngle * Mathf.Deg2Rad);
    MeshCollider collider = GetComponent<MeshCollider>();
    if (collider == null)
      {
        Debug.LogError("PlatformCollision needs a MeshCollider");
        return;
      }
    Mesh mesh = new Mesh();
    Vector3[] v = collider.sharedMesh.vertices;
    List<int> t = new List<int>(collider.sharedMesh.triangles);
    // Walks the triangles backward three indices at a time, so removing a triangle never shifts
    // the ones not yet visited.
    for(int i = t.Count - 1; i >= 0; i -= 3)
      {
        Vector3 v1 = transform.TransformPoint(v[t[i-2]]);
        Vector3 v2 = transform.TransformPoint(v[t[i-1]]);
        Vector3 v3 = transform.TransformPoint(v[t[i]]);
        // The cross-product order sets which side counts as the face, and the world-space points
        // make the parent's rotation count.
        Vector3 normal = Vector3.Cross(v3-v2, v1-v2).normalized;
        //Remove triangle if needed
        if ((topCollision && Vector3.Dot(normal, Vector3.up) <= cosAngle)
             || (!topCollision && Vector3.Dot(normal, -Vector3.up) <= cosAngle))
          {
            t.RemoveAt(i);
            t.RemoveAt(i-1);
            t.RemoveAt(i-2);
	  }
      }
    // The vertex array is kept whole; only the triangle list shrinks, so vertices that are no
    // longer used stay in the new mesh.
    mesh.vertices = v;
    mesh.triangles = t.ToArray();
    collider.sharedMesh = mesh;
  }  
}
