/*
 * Holds the game's audio state: persisted mute flags, a background music source with timed volume
 * fades, and one-shot sound playback including a button click. Awake reads the mute flags from
 * GameEngineStorage, and each property setter writes them back. Muting all audio changes the
 * global listener volume, while muting music only stops PlayBackgroundMusic from starting the
 * source. SetBackGroundMusicVolume sets up fades and Update advances them each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Prefab("Prefabs/GameEngineAudio")]
public class GameEngineAudio : GameEngineSingleton<GameEngineAudio>
{
    #region Member Attributes

    private bool _muteAllAudio;
    private bool _muteMusic;
    public AudioClip clickSound;

    /// <summary>
    /// Must be assigned before the background-music methods run; they use it without a null check.
    /// </summary>
    public AudioSource audioSourceBackground;
    /// <summary>
    /// Optional; when null, UI clicks fall back to PlayClipAtPoint.
    /// </summary>
    public AudioSource audioSourceUI;
    /// <summary>
    /// Set by GameEngineAudioSetAudioListener; gives the position for clips played with
    /// PlayClipAtPoint.
    /// </summary>
    public AudioListener audioListener;

    #endregion

    #region Property Accessors

    public bool muteAllAudio
    {
        get
        {
            return _muteAllAudio;
        }
        set
        {
            _muteAllAudio = value;
            // AudioListener.volume is global, so muting silences every source in the scene, not
            // just this object's.
            AudioListener.volume = _muteAllAudio ? 0 : 1;
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("MuteAllAudio", _muteAllAudio);
        }
    }
    
    public bool muteMusic
    {
        get
        {
            return _muteMusic;
        }
        set
        {
            _muteMusic = value;
            // Only the flag and its stored value change; music that is already playing keeps
            // playing.
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("MuteMusic", _muteMusic);
        }
    }

    public bool canPlayBackgroundMusic
    {
        get
        {
            return !(_muteMusic || _muteAllAudio);
        }
    }

    #endregion

    #region Standard GameEngineSingleton methods - handle setup and tear down of the GameEngineAudio

    private void Awake()
    {
        // Assigning through the properties instead of the fields applies the listener volume at
        // startup and writes the values straight back to storage.
        muteAllAudio = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("MuteAllAudio", false);
        muteMusic = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("MuteMusic", false);
    }

    #endregion

    #region Background Music Methods

    public void PlayBackgroundMusic()
    {
        Debug.Log("PlayBackgroundMusic");

        if (canPlayBackgroundMusic)
        {
            audioSourceBackground.Play();
        }
    }
    public void StopBackgroundMusic()
    {
        audioSourceBackground.Stop();
    }

    public bool IsBackgroundMusicPlaying()
    {
        return audioSourceBackground.isPlaying;
    }

    /// <summary>
    /// Fade state shared by SetBackGroundMusicVolume and Update: active flag, target volume,
    /// duration, direction and total change to cover.
    /// </summary>
    private bool audioFade = false;
    private float audioFadeTarget;
    private float audioFadeTime;
    private bool audioFadeUp;
    private float audioFadeDiff;
    public void Update()
    {
        if (audioFade)
        {
            // The step per frame is diff × deltaTime / fadeTime, so a fade takes fadeTime seconds.
            // From 0.2 to 1.0 with fadeTime 2 the volume rises 0.4 per second and ends after 2 s.
            float newVolume = audioSourceBackground.volume + audioFadeDiff * Time.deltaTime / audioFadeTime;

            // Clamping at the target ends the fade instead of letting the volume overshoot.
            if (audioFadeUp)
            {
                if (newVolume > audioFadeTarget)
                {
                    newVolume = audioFadeTarget;
                    audioFade = false;
                }
            }
            else
            {
                if (newVolume < audioFadeTarget)
                {
                    newVolume = audioFadeTarget;
                    audioFade = false;
                }
            }

            audioSourceBackground.volume = newVolume;
        }
    }

    public void SetBackGroundMusicVolume(float volume, float fadeTime = 0f)
    {
        // A zero fade time sets the volume at once and cancels any running fade, which also keeps
        // Update from dividing by zero.
        if (fadeTime == 0f)
        {
            audioFade = false;
            audioSourceBackground.volume = volume;
        }
        else
        {
            audioFade = true;
            audioFadeTarget = volume;
            audioFadeTime = fadeTime;
            // The change is measured from the current volume, so a fade started mid-fade continues
            // from wherever the volume is now.
            audioFadeDiff = volume - audioSourceBackground.volume;
            if (audioFadeDiff > 0f)
            {
                audioFadeUp = true;
            }
            else
            {
                audioFadeUp = false;
            }

        }
    }

    #endregion

    #region Sound Support Methods

    public void PlayOneShot(AudioClip clip, bool useUIAudioSource = false)
    {
        // Always set time to 1.0f 
        // Resolved a regression load issue that has been around for ages: load it in the front-end, it works first time, restart and load from front-end it breaks
        float oldTimeScale = Time.timeScale;
        Time.timeScale     = 1.0f;

        // The UI source is used if requested and assigned, otherwise the clip plays at the
        // listener's position, otherwise at the world origin.
        if (useUIAudioSource && audioSourceUI != null)
        {
            audioSourceUI.PlayOneShot(clip);
        }
        else if (audioListener != null)
        {
            AudioSource.PlayClipAtPoint(clip, audioListener.transform.position);
        }
        else
        {
            AudioSource.PlayClipAtPoint(clip, Vector3.zero);
        }

        Time.timeScale = oldTimeScale;
    }

    public void Click(bool forceImmediately = false)
    {
        if (forceImmediately)
        {
            PlayOneShot(clickSound);
        }
        else
        {
            // The default path waits one frame and then plays through the UI source;
            // forceImmediately plays now through the positional path instead.
            StartCoroutine(ClickCoroutine());
        }
    }

    private IEnumerator ClickCoroutine()
    {
        yield return null;
        PlayOneShot(clickSound, useUIAudioSource: true);
    }


    #endregion
}
