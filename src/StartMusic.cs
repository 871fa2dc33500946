/*
 * Starts the Music sound through AudioManager when the object starts.
 */
using UnityEngine;

public class StartMusic : MonoBehaviour
{
    void Start()
    {
        AudioManager.instance.Play("Music");
    }

    void Update()
    {
        
    }
}
