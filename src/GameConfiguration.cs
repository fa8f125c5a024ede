/*
 * A serializable configuration holder whose only field is one inspector-visible flag.
 */
using UnityEngine;

[System.Serializable]
public class GameConfiguration
{
    [SerializeField]
    public bool dummy;
}
