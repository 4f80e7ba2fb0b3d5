/*
 * Attack that charges up before firing. On enable it rolls activationChance to decide whether it
 * will fire at all, and picks a random delay between startShootingMin and startShootingMax. Once
 * the delay has run inside a fixed rectangle, it stops the movement, shows the particles, grows
 * from zero to its initial scale over shotChargeTime, fires the UbhShotCtrl and shrinks back to
 * zero. Looping instances then wait reloadTime while moving and charge again if they are still
 * inside the rectangle; otherwise they go DISABLED.
 */
using UnityEngine;

public class ChargingShot : MonoBehaviour
{
    public ParticleSystem ps;
    public UbhShotCtrl shotControls;

    private float lifeTime;

    public float startShootingMin;
    public float startShootingMax;
    public StraightEnemyMovement movement;

    public float activationChance = 1;

    public float shotChargeTime;
    public bool looping;
    public float reloadTime;

    private float determinedShotTime;
    private ShotState currentShotState;
    /// <summary>
    /// Captured only while the x scale is above 0.1, because OnEnable and each shot set the scale
    /// to zero. A re-enable at zero scale keeps the earlier value.
    /// </summary>
    private Vector3 initialScale;
    private void Awake()
    {
        if (transform.localScale.x > 0.1)
        {
            initialScale = transform.localScale;
            if (movement != null)
            {
                movement.enabled = true;
            }
        }
    }

    void OnEnable()
    {
        if (transform.localScale.x > 0.1)
        {
            initialScale = transform.localScale;
        }
        transform.localScale = Vector3.zero;
        ps.gameObject.SetActive(false);
        if (movement != null)
        {
            movement.enabled = true;
        }
        // Random.value lies in [0, 1], so a chance of 1 always passes and 0.3 passes about 30% of
        // the time.
        if (activationChance >= UnityEngine.Random.value)
        {
            currentShotState = ShotState.ENABLED;
        }
        else
        {
            currentShotState = ShotState.DISABLED;
        }

        lifeTime = 0;
        // Time spent outside the rectangle does not count toward this delay.
        determinedShotTime = UnityEngine.Random.Range(startShootingMin, startShootingMax);
    }

	void Update ()
    {
        if (currentShotState == ShotState.DISABLED)
        {
            return;
        }

        switch (currentShotState)
        {
            case ShotState.ENABLED:
                // The delay only advances while x is in (−350, 350) and y is in (−170, 170).
                if (transform.position.x > -350 && transform.position.x < 350 && transform.position.y > -170 && transform.position.y < 170)
                {
                    lifeTime += Time.deltaTime;
                    if (lifeTime > determinedShotTime)
                    {
                        if (movement != null)
                        {
                            movement.enabled = false;
                        }
                        ps.gameObject.SetActive(true);
                        currentShotState = ShotState.CHARGING;
                        lifeTime = 0;
                    }
                }
                break;
            case ShotState.CHARGING:
                lifeTime += Time.deltaTime;
                // At half of shotChargeTime, SmoothStep gives 0.5, so the object is at half its
                // initial scale.
                transform.localScale = Vector3.Lerp(Vector3.zero, initialScale, Mathf.SmoothStep(0, 1, lifeTime / shotChargeTime));
                if (lifeTime > shotChargeTime)
                {
                    shotControls.StartShotRoutine();
                    // Non-looping shots fire once and stay DISABLED until the next OnEnable.
                    if (!looping)
                    {
                        currentShotState = ShotState.DISABLED;
                    }
                    else
                    {
                        currentShotState = ShotState.SHOT_ONCE;
                    }
                    lifeTime = 0;
                    transform.localScale = Vector3.zero;
                    ps.gameObject.SetActive(false);

                }
                break;
            case ShotState.SHOT_ONCE:
                lifeTime += Time.deltaTime;
                // Movement is switched back on for the whole reload wait.
                if (movement != null)
                {
                    movement.enabled = true;
                }
                if (lifeTime > reloadTime)
                {
                    // Leaving the rectangle before the reload ends disables the shot until the
                    // next enable.
                    if (transform.position.x > -350 && transform.position.x < 350 && transform.position.y > -170 && transform.position.y < 170)
                    {
                        if (movement != null)
                        {
                            movement.enabled = false;
                        }
                        lifeTime = 0;
                        ps.gameObject.SetActive(true);
                        currentShotState = ShotState.CHARGING;
                    }
                    else
                    {
                        currentShotState = ShotState.DISABLED;
                    }

                }
                break;
        }
	}

    private enum ShotState {
        ENABLED, DISABLED, SHOT_ONCE, CHARGING,
    }
}
