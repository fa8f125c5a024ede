/*
 * Holds references to two background images so other scripts can set them.
 */
using UnityEngine;
using UnityEngine.UI;

public class Background : MonoBehaviour {

	public Image backgroundMain;
	public Image background;
}
