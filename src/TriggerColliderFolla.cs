/*
 * Watches for a collider tagged otherTag, which defaults to Player. Entering this trigger calls
 * GameManager.instance.resetLevel, and leaving it raises onTriggerExit.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerColliderFolla : MonoBehaviour
{
    public string otherTag = "Player";
    public UnityEvent onTriggerEnter;
    public UnityEvent onTriggerExit;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(otherTag))
        {
            GameManager.instance.resetLevel();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag(otherTag))
        {   
            onTriggerExit.Invoke();
        }
    }
}
