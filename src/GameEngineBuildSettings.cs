using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class GameEngineBuildSettings : MonoBehaviour
{
    [ReadOnly][SerializeField] public string activeConfigurationName;
    [SerializeField] public List<GameEngineBuildConfiguration> configurations;

    [System.NonSerialized, HideInInspector] public GameEngineBuildConfiguration activeConfiguration;

    public static GameEngineBuildSettings getPrefab() {
        return (Resources.Load ("GameEngineBuildSettings") as GameObject).GetComponent<GameEngineBuildSettings> ();
    }

    public GameEngineBuildConfiguration GetActiveConfiguration()
    {
        foreach (var configuration in configurations)
        {
            if (configuration.configurationName == activeConfigurationName)
            {
                return configuration;
            }
        }
        return null;
    }
}
