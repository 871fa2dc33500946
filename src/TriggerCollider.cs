/*
 * Raises onTriggerEnter or onTriggerExit when a 2D collider whose tag equals otherTag enters or
 * leaves this trigger; colliders with other tags are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerCollider : MonoBehaviour
{
    public string otherTag;
    public UnityEvent onTriggerEnter;
    public UnityEvent onTriggerExit;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(otherTag))
        {   
            onTriggerEnter.Invoke();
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
