/*
 * Moves follaTransform in a straight line from start to end over timeToEnd seconds, beginning when
 * the object starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Folla : MonoBehaviour
{
    public float timeToEnd;
    public Transform start;
    public Transform end;
    public Transform follaTransform;

    void Start()
    {
        follaTransform.position = start.position;
        StartCoroutine(LerpCoroutine(start.position, end.position, timeToEnd));
    }

    IEnumerator LerpCoroutine(Vector3 pos1, Vector3 pos2, float duration)
    {
        float t = 0;
        while (t < duration)
        {
            // Interpola la posizione
            follaTransform.position = Vector3.Lerp(pos1, pos2, t / duration);

            // Because it yields before adding deltaTime, the first frame stays at pos1. With
            // duration 4, t = 1 gives 25% of the way. A duration of zero or less skips the loop
            // and snaps to pos2.
            yield return null;
            t += Time.deltaTime;
        }

        // Imposta i valori finali per assicurarsi la precisione
        follaTransform.position = pos2;
    }
}
