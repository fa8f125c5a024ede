/*
 * Registers this object's AudioListener with the audio singleton, so one-shot clips play at its
 * position.
 */
using UnityEngine;

public class GameEngineAudioSetAudioListener : MonoBehaviour
{
    #region Standard GameEngineSingleton methods - handle setup and tear down of the GameEngineAudioSetAudioListener

    public void Awake()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.audioListener = GetComponent<AudioListener>();
    }

    #endregion
}
