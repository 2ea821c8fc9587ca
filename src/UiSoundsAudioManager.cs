/*
 * Plays UI sound effects by type. Start copies the inspector list of type and clip pairs into a
 * dictionary; PlayClip looks up the clip and plays it once on the given AudioSource, or on the one
 * on this object. PlayClip relies on Start having run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]
public class UiSoundsAudioManager : Singleton<UiSoundsAudioManager> {
    [SerializeField] private AudioMixer audioMixer;

    
    [Header("Default Clip Types to play across the whole application")]
    [Tooltip("Extend by adding an AudioClipType to the collection and assigning its audio clip here.")]
    [SerializeField] private List<ClipType> clipPairs = new List<ClipType>();

    private readonly Dictionary<UiSoundsClipType, AudioClip> clips = new Dictionary<UiSoundsClipType, AudioClip>();

    private AudioSource defaultAudioSource;


    void Start()
    {
        defaultAudioSource = GetComponent<AudioSource>();
        foreach (var pair in clipPairs)
        {
            // Dictionary.Add throws on a duplicate key, so each type may appear only once in the
            // list.
            clips.Add(pair.type, pair.clip);
        }
    }

    /// <summary>
    /// Play the audio clip defined by AudioClipType. 
    /// </summary>
    /// <param name="clipType"></param>
    /// <param name="source">The sound clip will be played form this AudioSource if one is assigned (Default=internal AudioSource)</param>
    /// <param name="pitch">Default=1</param>
    /// <param name="volume">Default=1</param>
    public void PlayClip(UiSoundsClipType clipType, AudioSource source = null, float pitch=1F, float volume= 1F)
    {
        // An unregistered type plays nothing and returns silently.
        if (!this.clips.TryGetValue(clipType, out AudioClip audioClip)) return;
        {
            if (source == null)
            {
                // Volume and pitch stay on the source after the call and affect later sounds
                // played from it.
                defaultAudioSource.volume = volume;
                defaultAudioSource.pitch = pitch;

                defaultAudioSource.PlayOneShot(audioClip);
            }
            else
            {
                source.volume = volume;
                source.pitch = pitch;

                source.PlayOneShot(audioClip);
            }
        }
    }

    [Serializable]
    private struct ClipType
    {
        public UiSoundsClipType type;
        public AudioClip clip;
    }
}
