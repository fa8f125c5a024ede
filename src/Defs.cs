/*
 * Shared constants: prefab path strings, the default focus colours and flash values, and Unity
 * layer numbers.
 */
using UnityEngine;

public class Defs
{
	// Configurations
	public const string kGameConfigurationPrefab = "";

	// Prefabs
	public const string kGameEngineAnalyticsPrefab = "";
	public const string kGameEngineInAppPurchasePrefab = "";
	
	// Colors
	public static Color kGameEngineFocusDefaultColorNormal = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	public static Color kGameEngineFocusDefaultColorFocus = Color.red;
	// Flash.
	public const float kGameEngineFocusDefaultFlashMin = 0.3f;
	public const float kGameEngineFocusDefaultFlashSpeed = 6.00f;
	public const float kGameEngineFocusDefaultFlashMultiplier = 0.3f;


	/// <summary>
	/// Values are Unity physics layer indices; Lemming is layer 8.
	/// </summary>
	public enum Layers
	{
		Lemming	= 8,
	};
}
