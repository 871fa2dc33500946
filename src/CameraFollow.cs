/*
 * Makes the camera trail a target with smoothing and, on request, shakes it vertically. Each
 * Update first eases toward the target plus a fixed offset and then applies any shake, so on the
 * next frame SmoothDamp pulls the jittered position back. TriggerShake starts a shake of
 * shakeDuration, which counts down by Time.deltaTime times decreaseFactor.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public static CameraFollow instance;
    [SerializeField] private Transform target;
    [Header("Follow")]
    private Vector3 offset = new Vector3(0, 2, -10);
    public float smoothtime = 0.25f;
    private Vector3 velocity = Vector3.zero;

    [Header("Shake")]
    public float shakeDuration = 1f;
    public float shakeAmount = .7f;
    public float decreaseFactor = 1f;
    private float currentshakeDuration;
    private Vector3 originalPos;

    void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        Vector3 targetPosition = target.position + offset;
        transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref velocity, smoothtime);
        Shake();
    }
    void Shake()
    {
        if (currentshakeDuration > 0)
        {
            Vector3 shakePos = transform.localPosition + Random.insideUnitSphere * shakeAmount;
            // Only the random y is kept; x and z stay where they were.
            Vector3 shakeOffset = new Vector3(transform.localPosition.x, shakePos.y, transform.localPosition.z);
            transform.localPosition = shakeOffset;

            currentshakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            currentshakeDuration = 0;
            originalPos = transform.position;
        }
    }

    [ContextMenu("TEST")]
    public void TriggerShake()
    {
        currentshakeDuration = shakeDuration;
    }
}
