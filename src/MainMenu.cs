/*
 * Drives the main menu panels. Each submenu hides the button group tasti and shows its own panel,
 * while Back restores tasti and hides all three submenus. Play loads the scene named in scene and
 * Esci quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public GameObject tasti;
    public string scene;
    public GameObject selezioneLivello;
    public GameObject opzioni;
    public GameObject crediti;
    public void Play()
    {
        SceneManager.LoadScene(scene);
    }

    public void Back()
    {
        tasti.SetActive(true);
        selezioneLivello.SetActive(false);
        opzioni.SetActive(false);
        crediti.SetActive(false);
    }
    public void TogliTasti()
    {
        tasti.SetActive(false);
    }

    public void LevelSelection()
    {
        TogliTasti();
        selezioneLivello.SetActive(true);
    }public void Opzioni()
    {
        TogliTasti();
        opzioni.SetActive(true);
    }public void Crediti()
    {
        TogliTasti();
        crediti.SetActive(true);
    }
    public void Esci()
    {
        Application.Quit();
    }
}
