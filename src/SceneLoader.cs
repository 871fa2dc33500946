/*
 * Starts the Crowd sound when loaded and loads any scene passed to it by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    void Start()
    {
        AudioManager.instance.Play("Crowd");
    }

    public void LoadScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }
}
