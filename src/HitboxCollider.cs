/*
 * Reports a tagged collider overlapping this trigger to the PlayerScript on that collider or one
 * of its parents. Entry sets its obstacle flag and exit clears it, and each then raises the
 * matching UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class HitboxCollider : MonoBehaviour
{
    public string otherTag;
    public UnityEvent onTriggerEnter;
    public UnityEvent onTriggerExit;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(otherTag))
        {
            other.gameObject.GetComponentInParent<PlayerScript>().DetectObstacleCollision(true);
            onTriggerEnter.Invoke();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag(otherTag))
        {
            other.gameObject.GetComponentInParent<PlayerScript>().DetectObstacleCollision(false);
            onTriggerExit.Invoke();
        }
    }
}
