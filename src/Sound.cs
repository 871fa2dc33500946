/*
 * Inspector data for one clip; AudioManager fills source at startup, which is why it is hidden.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    [Range(0,1)]
    public float volume = 1;
    [Range(.3f, 3)]
    public float pitch = 1;
    public bool loop;
    [HideInInspector]
    public AudioSource source;
    public string subtitle;
}
