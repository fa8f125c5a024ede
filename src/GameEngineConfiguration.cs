/*
 * Awake finds the active build configuration by matching activeConfigurationName in the
 * GameEngineBuildSettings prefab loaded from Resources, and keeps it in buildConfiguration for
 * derived singletons.
 */
using UnityEngine;

/// @ingroup Setup
/// @brief GameEnigine Platform specific configuration
///
[PrefabAttribute("")]
public class GameEngineConfiguration<T> : GameEngineSingleton<T> where T : MonoBehaviour
{

	[ReadOnly]
	public GameEngineBuildConfiguration buildConfiguration;

	public virtual void Awake()
	{
		var buildSettings = GameEngineBuildSettings.getPrefab();
		buildConfiguration = buildSettings.GetActiveConfiguration();

		// When no name matches, buildConfiguration stays null after the error is logged.
		if (buildConfiguration == null) {
			Debug.LogError("GameEngineConfiguration: Build error. No configuration active or missing. Built with: '" + buildSettings.activeConfigurationName + "'");
			return;
		}

		Debug.Log ("GameEngineConfiguration: Active build configuration: " + buildConfiguration.configurationName);
	}
}
