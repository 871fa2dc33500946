using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persists across scene loads; only the first instance survives, so later scenes must not rely on
/// their own copy's fields.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    int level = 1;

    public event Action LevelPassed;
    void Awake()
    {
        // Controlla se esiste già un'istanza e che non sia questa
        if (instance == null)
        {
            instance = this;  // La prima volta, questo diventa il singleton
            DontDestroyOnLoad(gameObject);  // Mantieni viva l'istanza tra le scene
        }
        else
        {
            Destroy(gameObject);  // Distruggi questo oggetto se ne esiste già uno
        }
    }

    public int GetLevel()
    {
        return level;
    }

    public void resetLevel()
    {
        OpenLevelInOrder();
    }

    /// <summary>
    /// Sets level to the passed level plus one; the event fires before the update, so handlers
    /// still see the old level.
    /// </summary>
    public void PassLevel(int livelloAttuale)
    {
        if (LevelPassed != null) { LevelPassed(); }
        level = livelloAttuale + 1;
        AudioManager.instance.Play("Curtains");
    }

    /// <summary>
    /// Level 2 opens Livello3 and level 3 opens Livello2; a level above 6 loads nothing but
    /// applause still plays.
    /// </summary>
    public void OpenLevelInOrder()
    {
        AudioManager.instance.Play("Applause");
        switch (level)
        {
            case 1:
                SceneManager.LoadScene("Livello1");
                break;
            case 2:
                SceneManager.LoadScene("Livello3");
                break;
            case 3:
                SceneManager.LoadScene("Livello2");
                break;
            case 4:
                SceneManager.LoadScene("Livello4");
                break;
            case 5:
                SceneManager.LoadScene("Livello5");
                break;
            case 6:
                SceneManager.LoadScene("Finale");
                break;
        }
    }
}
