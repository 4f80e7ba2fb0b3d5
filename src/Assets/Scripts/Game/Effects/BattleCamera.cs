/*
 * Shakes the camera around a stored rest position, and the strength fades linearly to zero over
 * the shake's duration. It uses unscaled time, so a changed time scale does not stretch the shake.
 * Shake obeys the screenshake setting and scales by its amount. ChangeOriginalPosition moves the
 * rest point.
 */
using UnityEngine;

public class BattleCamera : MonoBehaviour
{
    private Vector3 originalPosition;
    private float shakeIntensity;
    private float shakeDuration;
    private float shakeTime;
    private bool shaking;

    void Awake()
    {
        originalPosition = transform.position;
    }

    // Shakes about the original position, fading out over duration.
    public void Shake(float intensity, float duration, bool heavy = false)
    {
        Session session = Session.getInstance();
        if (!session.settings.screenshakeEnabled)
        {
            return;
        }
        float amount = intensity * session.settings.screenshakeAmount;
        // A new shake is dropped when it is weaker than what remains of the current one. For
        // example, intensity 2 halfway through leaves 1, so a new 0.8 is ignored and a new 1.5
        // replaces it.
        if (shaking && amount < shakeIntensity * (1 - shakeTime / shakeDuration))
        {
            return;
        }
        shakeIntensity = amount;
        shakeDuration = duration;
        shakeTime = 0;
        shaking = true;
    }

    public void ChangeOriginalPosition(Vector3 position)
    {
        originalPosition = position;
        transform.position = position;
    }

    void LateUpdate()
    {
        if (!shaking)
        {
            return;
        }
        shakeTime += Time.unscaledDeltaTime;
        if (shakeTime >= shakeDuration)
        {
            shaking = false;
            transform.position = originalPosition;
            return;
        }
        float strength = shakeIntensity * (1 - shakeTime / shakeDuration);
        transform.position = originalPosition + new Vector3(Random.Range(-1f, 1f) * strength, Random.Range(-1f, 1f) * strength, 0);
    }
}
