/*
 * Keeps one audio object alive across scenes and plays clips through it. Awake gives every Sound
 * in both arrays its own AudioSource on this GameObject and copies clip, volume, pitch and loop
 * into it. Play looks a sound up by name, PlayRun picks a footstep at random, and ChangeVolume
 * overrides every source. Other scripts reach it through the static instance, which is only set
 * once Awake has run.
 */
using System;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first AudioManager to wake; any later copy destroys its own GameObject.
    /// </summary>
    public static AudioManager instance;
    public Sound[] sounds;
    public Sound[] steps;
    private bool musicStarted;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        foreach (Sound sound in sounds)
        {
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.clip = sound.clip;
            sound.source.volume = sound.volume;
            sound.source.pitch = sound.pitch;
            sound.source.loop = sound.loop;
        }
        foreach (Sound sound in steps)
        {
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.clip = sound.clip;
            sound.source.volume = sound.volume;
            sound.source.pitch = sound.pitch;
            sound.source.loop = sound.loop;
        }
    }

    /// <summary>
    /// Array.Find returns the first match, so with duplicate names only the first one plays; an
    /// unknown name logs a warning and plays nothing.
    /// </summary>
    public void Play(string name)
    {
        Sound sound = Array.Find(sounds, sound => sound.name == name);
        if (sound == null)
        {
            Debug.LogWarning("Sound " + name + " not Found!");
            return;
        }
        sound.source.Play();
    }
    public void PlayRun()
    {
        // Integer Range excludes the upper bound, so with 4 steps the index is 0 to 3.
        var step = UnityEngine.Random.Range(0, steps.Length);
        Sound sound = steps[step];
        if (sound == null)
        {
            Debug.LogWarning("Sound " + name + " not Found!");
            return;
        }
        sound.source.Play();
    }

    public void ChangeVolume(float newVolume)
    {
        foreach (Sound sound in sounds)
        {
            // This replaces each source's own volume, so the per-Sound volumes copied in Awake are
            // lost.
            sound.source.volume = newVolume;
        }
        foreach (Sound sound in steps)
        {
            sound.source.volume = newVolume;
        }
    }
}
