/*
 * Scrolls the belt material's texture sideways by 0.01 each frame, so its speed follows the frame
 * rate.
 */
using UnityEngine;

public class ConveyorBelt : MonoBehaviour
{
	public Material beltMaterial;

	void Start () 
	{
	}
	void Update () 
	{
		beltMaterial.mainTextureOffset += new Vector2(0.01f, 0);
	}
}
