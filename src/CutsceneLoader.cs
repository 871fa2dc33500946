/*
 * Loads the scene named in scena as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CutsceneLoader : MonoBehaviour
{
    public string scena = "Livello1";
    void Start()
    {
        SceneManager.LoadScene(scena);
    }
}
