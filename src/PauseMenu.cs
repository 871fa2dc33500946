/*
 * Toggles a pause screen on key release by stopping and restoring Time.timeScale. The parity of
 * conteggio picks the action: odd pauses, even resumes, and each adds one. Opzioni and Back swap
 * between the options panel and the pause panel without changing conteggio.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    public GameObject pauseMenu;
    public KeyCode tastoAssegnato = KeyCode.I; 
    public int conteggio = 1;
    public GameObject tasti;
    public GameObject opzioni;
    public string scene = "MainMenu";
    void Start()
    {
        // Time.timeScale is global and survives scene loads, so a scene reached while paused would
        // otherwise stay frozen.
        Time.timeScale = 1f;
    }

    void Update()
    {
        // Update still runs while timeScale is 0, which lets the same key resume the game.
        if (Input.GetKeyUp(tastoAssegnato))
        { 
            if ((conteggio % 2) != 0)
            {
                
                PauseGame();
            }
            else
            {
                ResumeGame();
            }
        }

    }

    public void PauseGame()
    {
        Time.timeScale = 0f;
        pauseMenu.SetActive(true);
        tasti.SetActive(true);
        opzioni.SetActive(false);

        conteggio = conteggio + 1;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
        pauseMenu.SetActive(false);
        tasti.SetActive(false);
        opzioni.SetActive(false);
        conteggio = conteggio + 1;
    }

    public void Opzioni()
    {
        opzioni.SetActive(true);
        pauseMenu.SetActive(false);
        tasti.SetActive(false);
    }
    public void Back()
    {
        opzioni.SetActive(false);
        pauseMenu.SetActive(true);
        tasti.SetActive(true);
    }

    public void PlayClickSound()
    {
        AudioManager.instance.Play("Click");
    }
    public void MainMenu()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(scene);
    }

}
