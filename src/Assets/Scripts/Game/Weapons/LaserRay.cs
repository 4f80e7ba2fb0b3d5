/*
 * Beam that, once turned on, grows each frame by EXPANSION_SPEED_PER_SECOND up to MAX_DISTANCE.
 * Its length is cut to the distance of whatever the raycast along its right axis hits, and that
 * object's Damageable takes laserDamage per second. The middle sprite is stretched in x to the
 * current length and the end piece is placed there, while the white sprites pulse in alpha and
 * thickness. TurnOn and TurnOff animate the y scale over EXPAND_TIME, and the object is
 * deactivated once hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserRay : MonoBehaviour
{
    public AudioClip turnonSound;

    public GameObject laserStart;
    public GameObject laserMiddle;

    public SpriteRenderer[] laserWhite;

    public GameObject laserEnd;

    private int layerMask;
    /// <summary>
    /// The raycast reaches 30 units past this, so a target just beyond the limit still stops and
    /// damages the beam.
    /// </summary>
    private const float MAX_DISTANCE = 1020.0f;
    /// <summary>
    /// Reset to 0 by TurnOff, so every turn-on regrows the beam. At 2000 per second it takes 0.51 s
    /// to reach 1020.
    /// </summary>
    private float activeDistance = 0;

    public float laserDamage = 1;
    public float EXPANSION_SPEED_PER_SECOND = 2000;
    /// <summary>
    /// The hit object and its Damageable are cached so GetComponent only runs when the target
    /// changes. TurnOn clears the cache.
    /// </summary>
    private GameObject lastObjectHit;
    private Damageable lastDamageable;

    public string[] targetableLayers;

    public float EXPAND_TIME = 0.25f;

    private Vector3 laserEndPos;

    private float lifeTime;
    [HideInInspector]
    public bool turnedOn;

    /// <summary>
    /// When set, the raycast is skipped. A default RaycastHit2D has no collider, so the beam runs
    /// to full length and deals no damage.
    /// </summary>
    public bool nonColliding;

    private bool initialScaleSet;
    private Vector3 initialScale;

    void Start()
    {
        laserEndPos = laserEnd.transform.localPosition;
        gameObject.SetActive(false);
        // Random pulse phase so several lasers do not flicker in step.
        lifeTime = UnityEngine.Random.Range(0, 2.25f);

    }

    void Update()
    {
        if (turnedOn)
        {
            lifeTime += Time.deltaTime;
            var ray = new RaycastHit2D();
            if (!nonColliding)
            {
                ray = Physics2D.Raycast(transform.position, transform.right, MAX_DISTANCE + 30, layerMask);
            }
            activeDistance += EXPANSION_SPEED_PER_SECOND * Time.deltaTime;
            activeDistance = Mathf.Min(activeDistance, MAX_DISTANCE);
            if (ray.collider != null)
            {
                // Measures to the collider's transform position, so the beam ends at the target's
                // centre rather than its edge.
                float dist = Vector2.Distance(ray.collider.transform.position, transform.position);
                activeDistance = Mathf.Min(dist, activeDistance);
                if (lastObjectHit != ray.collider.gameObject)
                {
                    lastObjectHit = ray.collider.gameObject;
                    lastDamageable = ray.collider.gameObject.GetComponent<Damageable>();
                }
                if (lastDamageable != null && laserDamage > 0f)
                {
                    // Scaled by frame time, so laserDamage is damage per second.
                    lastDamageable.TakeDamage(laserDamage * Time.deltaTime, false, false); //1 sec
                }
                laserMiddle.transform.localScale = new Vector3(activeDistance, 1);
                laserEnd.transform.localPosition = new Vector2(activeDistance, 0);


            }
            else
            {
                laserMiddle.transform.localScale = new Vector3(activeDistance, 1);
                laserEnd.transform.localPosition = new Vector2(activeDistance, 0);

            }
            if (laserWhite != null && laserWhite.Length > 0)
            {
                // Alpha and thickness each swing between 0.8 and 1.0, at different rates.
                var alpha = 0.9f + 0.1f * Mathf.Sin(lifeTime * 10);
                var whiteScale = new Vector3(1f, 0.9f + 0.1f * Mathf.Sin(lifeTime * 16));
                for (int i = 0; i < laserWhite.Length; ++i)
                {
                    laserWhite[i].transform.localScale = whiteScale;
                    laserWhite[i].color = new Color(laserWhite[i].color.r, laserWhite[i].color.g, laserWhite[i].color.b, alpha);
                }
            }
        }
    }

    public void OnEnable()
    {
        // Rebuilt from targetableLayers each time the object is enabled.
        layerMask = LayerMask.GetMask(targetableLayers);
    }

    /// <summary>
    /// The instant path stops any running animation, flattens the beam and deactivates it. The
    /// animated path only starts HideLaser while the object is active, since a coroutine cannot
    /// start on an inactive object.
    /// </summary>
    public void TurnOff(bool instantly)
    {
        turnedOn = false;
        activeDistance = 0;
        if (!instantly)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(HideLaser());
            }
        }
        else
        {
            StopAllCoroutines();
            transform.localScale = new Vector3(initialScale.x, 0);
            gameObject.SetActive(false);
        }
    }

    public void TurnOnIfDisabled()
    {
        if (!turnedOn)
        {
            TurnOn();
        }
    }

    /// <summary>
    /// Activates first so the coroutine can start. The initial scale is recorded on the first call
    /// only. StopAllCoroutines cancels any running HideLaser, which would otherwise deactivate the
    /// object again.
    /// </summary>
    public void TurnOn()
    {
        gameObject.SetActive(true);
        if (turnonSound != null)
        {
            MusicHandler.currentHandler.PlayAudio(turnonSound, 1, 1, 1, true, false);
        }
        if (!initialScaleSet)
        {
            initialScale = new Vector3(transform.localScale.x, transform.localScale.y);
            initialScaleSet = true;
        }
        lastObjectHit = null;
        turnedOn = true;
        StopAllCoroutines();
        StartCoroutine(ExpandLaser());
    }

    IEnumerator ExpandLaser()
    {
        // Eases the y scale from 0 up to the recorded scale over EXPAND_TIME, then snaps to the
        // exact value.
        Vector3 startingScale = new Vector3(initialScale.x, 0);
        float t = 0;
        while (t < EXPAND_TIME)
        {
            t += Time.deltaTime;
            transform.localScale = Vector3.Lerp(startingScale, initialScale, Mathf.SmoothStep(0, 1, t / EXPAND_TIME));
            yield return null;
        }
        transform.localScale = initialScale;
    }

    IEnumerator HideLaser()
    {
        // The reverse of ExpandLaser, ending with a deactivation.
        Vector3 finalScale = new Vector3(initialScale.x, 0);
        float t = 0;
        while (t < EXPAND_TIME)
        {
            t += Time.deltaTime;
            transform.localScale = Vector3.Lerp(initialScale, finalScale, Mathf.SmoothStep(0, 1, t / EXPAND_TIME));
            yield return null;
        }
        transform.localScale = finalScale;
        gameObject.SetActive(false);
    }
}
