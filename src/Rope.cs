/*
 * Opens the curtain UI at start; PlayerHit fires its Close trigger and reports currentLevel to
 * GameManager.PassLevel.
 */
using UnityEngine;

public class Rope : MonoBehaviour
{
    public Animator SiparioUi;
    public int currentLevel;

    private void Start()
    {
        SiparioUi.gameObject.SetActive(true);
    }

    public void PlayerHit()
    {
        
        SiparioUi.SetTrigger("Close");
        GameManager.instance.PassLevel(currentLevel);
    }
}
