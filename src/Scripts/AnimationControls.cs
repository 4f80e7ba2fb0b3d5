/*
 * Small MonoBehaviours for short-lived visual effects: explosion sounds, particle bursts,
 * particles that fly to a target, scale-in/scale-out overlays, muzzle flashes, a railgun beam,
 * random sprites and frame-by-frame sprite animators. Several of them reset their state in
 * OnEnable, so an object that is disabled and enabled again starts over. Some pass their own
 * GameObject to IxnenexPoolManager.Return when finished. Others are spawned through
 * IxnenexPoolManager.Create. WeaponEffect2DBase is the shared contract that RailgunEffect
 * implements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays one random clip from explosionSounds through MusicHandler.currentHandler on the first
/// Update after being enabled. The flag blocks repeats until Init clears it again.
/// </summary>
public class Explosion : MonoBehaviour
{
    private bool explosionSoundPlayed;
    public AudioClip[] explosionSounds;

    private void Awake()
    {
        explosionSoundPlayed = false;
    }

    /// <summary>
    /// OnEnable calls this, so each re-enabled explosion gets scale one again and plays its sound
    /// once more.
    /// </summary>
    public void Init()
    {
        transform.localScale = Vector3.one;
        explosionSoundPlayed = false;
    }

    public void OnEnable()
    {
        Init();
    }

    void Update()
    {
        if ((!explosionSoundPlayed) &&
            (explosionSounds != null) &&
            (explosionSounds.Length > 0))
        {
            explosionSoundPlayed = true;
            // The int overload of Random.Range excludes its maximum, so the index runs from 0 to
            // Length-1. The fourth argument follows localScale.x with a floor of 0.05: a scale of
            // 0.5 passes 0.5, and a scale of 0.01 passes 0.05.
            MusicHandler.currentHandler.PlayAudio(explosionSounds[Random.Range(0, explosionSounds.Length)],
                                                  0.9f,
                                                  1.0f,
                                                  Mathf.Max(0.05f, transform.localScale.x),
                                                  true, false);
        }
    }

    public void ReturnToPool()
    {
        IxnenexPoolManager.Return(this.gameObject);
    }
}

/// <summary>
/// Each time it is enabled, emits 8 to 13 single particles spread roughly around a circle, each
/// with its own random speed.
/// </summary>
public class ExplosionFireworks : MonoBehaviour
{
    const float VELOCITY_MIN = 120;
    const float VELOCITY_MAX = 180;

    public ParticleSystem ps;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
        //Emit in a circle
        int fCount = Random.Range(8, 14);
        for (int i = 0; i < fCount; i++)
        {
            // The angle for particle i is i/fCount of a turn, scaled by a random 1.8π to 2.2π,
            // drawn separately for x and y. The speed is also drawn separately for each axis,
            // between 120 and 180. Example: with fCount 10 and i 5, the angle is near π, so x is
            // near 0 and y is negative, pointing downward.
            emitParams.velocity = new Vector3(Random.Range(VELOCITY_MIN, VELOCITY_MAX) * Mathf.Sin(Random.Range(1.8f, 2.2f) * Mathf.PI / fCount * i), Random.Range(VELOCITY_MIN, VELOCITY_MAX) * Mathf.Cos(Random.Range(1.8f, 2.2f) * Mathf.PI / fCount * i), 0);
            ps.Emit(emitParams, 1);
        }
    }
}

/// <summary>
/// Moves toward target at speed units per second and hands itself to IxnenexPoolManager.Return when
/// it gets close or the target is gone.
/// </summary>
public class FollowingParticle : MonoBehaviour
{
    public float speed = 5.0f;
    public Transform target;
    public float stopDistanceTreshold;

    void Update()
    {
        if (target == null)
        {
            IxnenexPoolManager.Return(this.gameObject);
            return;
        }
        // Squared distances avoid a square root. A threshold of 2 stops the particle once it is
        // less than 2 units away, because sqrMagnitude is then under 4.
        if ((target.position - transform.position).sqrMagnitude < stopDistanceTreshold * stopDistanceTreshold)
        {
            // Clearing target means that if this object is enabled again without a new target
            // being set, the next Update returns it at once.
            target = null;
            IxnenexPoolManager.Return(this.gameObject);
            return;
        }
        transform.position += (target.position - transform.position).normalized * speed * Time.deltaTime;
    }
}

/// <summary>
/// Copies the SpriteRenderer's current sprite onto the UI Image every frame, so the Image shows
/// whatever that renderer displays.
/// </summary>
public class ImageAnimation : MonoBehaviour
{
    public Image activeImage;
    public SpriteRenderer activeRenderer;

    void Update()
    {
        activeImage.sprite = activeRenderer.sprite;
    }

    public void Activate()
    {
        this.gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        this.gameObject.SetActive(false);
    }
}


/// <summary>
/// On enable, grows from zero to the authored scale over expandTime, then shrinks back to zero over
/// shrinkTime. After that it stays at zero scale and does not deactivate itself.
/// </summary>
public class LightOverlay : MonoBehaviour
{
    public SpriteRenderer sr;

    private bool expanding;

    public float expandTime;
    public float shrinkTime;

    private float lifeTime;

    private Vector3 originalScale;

    private void Awake()
    {
        // Awake runs before the first OnEnable, so this stores the authored scale before OnEnable
        // sets the scale to zero.
        originalScale = this.transform.localScale;
    }

    void OnEnable()
    {
        expanding = true;
        lifeTime = 0;
        this.gameObject.transform.localScale = Vector3.zero;
    }

    void Update()
    {
        lifeTime += Time.deltaTime;
        if (expanding)
        {
            // SmoothStep clamps t to 0..1. Example: expandTime 0.4 and lifeTime 0.2 give t 0.5,
            // which yields half the original scale.
            this.gameObject.transform.localScale = Vector3.Lerp(Vector3.zero, originalScale, Mathf.SmoothStep(0, 1, (lifeTime / expandTime)));
            if (lifeTime > expandTime)
            {
                expanding = false;
                // Resetting lifeTime makes the shrink phase time from zero.
                lifeTime = 0;
            }
        }
        else
        {
            this.gameObject.transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, Mathf.SmoothStep(0, 1, (lifeTime / shrinkTime)));
        }
    }
}

/// <summary>
/// Shows a flash on each OnShot and can also spawn burst particles and emit cartridge particles.
/// </summary>
public class MuzzleFlash : MonoBehaviour
{
    public BasicAnimation muzzleAnim;
    public float muzzleDisappearTime = 0.15f;

    private Vector3 initialScale;

    public GameObject burstParticles;

    public ParticleSystem cartridgeParticleHolder;
    public short cartridgeAmount = 1;

    private float lastShot;


    private void Awake()
    {
        initialScale = transform.localScale;
        // Starts hidden; the first OnShot restores initialScale.
        transform.localScale = Vector3.zero;
    }

    void Start()
    {
    }

    public void Update()
    {
        // The flash shrinks over time only when no muzzleAnim is set. With a muzzleAnim, the scale
        // stays at initialScale after a shot.
        if (muzzleAnim == null)
        {
            // Shrinking stops once lastShot falls to 0.01 or below, so the last scale computed
            // stays in place. That is a small fraction of initialScale, not exactly zero.
            if (lastShot > 0.01f)
            {
                lastShot -= Time.deltaTime;
                float scale = Mathf.SmoothStep(0, 1, (lastShot / muzzleDisappearTime));
                transform.localScale = initialScale * scale;
            }
        }
    }

    public void OnShot()
    {
        transform.localScale = initialScale;
        lastShot = muzzleDisappearTime;

        if (muzzleAnim)
        {
            muzzleAnim.Restart();
        }
        if (burstParticles != null)
        {
            // Negating only the z component of the quaternion mirrors a pure z rotation, turning
            // angle θ into −θ.
            IxnenexPoolManager.Create(burstParticles, transform.position, new Quaternion(transform.rotation.x, transform.rotation.y, -transform.rotation.z, transform.rotation.w));
        }
        if (cartridgeParticleHolder != null)
        {
            if (cartridgeAmount > 0)
                cartridgeParticleHolder.Emit(cartridgeAmount);
        }
    }
}

/// <summary>
/// Every spawnInterval seconds, creates one FollowingParticle at each target object's position and
/// aims it at this transform, so particles stream in from the targets.
/// </summary>
public class ParticleAttractorSpawner : MonoBehaviour
{
    private Transform tr;

    public FollowingParticle particlePrefab;
    public float spawnInterval;
    private float lastParticleSpawn;

    public int direction = 1;

    List<GameObject> targetObjects;

    private void Awake()
    {
        tr = gameObject.GetComponent<Transform>();
    }

    /// <summary>
    /// Keeps the caller's list itself, so later additions or removals change where particles spawn.
    /// Update reads this list, so Init has to run before spawning starts.
    /// </summary>
    public void Init(ref List<GameObject> targetObjects)
    {
        this.targetObjects = targetObjects;
    }

    void Update()
    {
        if (spawnInterval > 0)
        {
            // The timer is checked before deltaTime is added, so each spawn comes on the first
            // frame after the interval is exceeded. A spawnInterval of zero or less disables
            // spawning.
            if (lastParticleSpawn > spawnInterval)
            {
                for (int i = 0; i < targetObjects.Count; i++)
                {
                    var newParticle = IxnenexPoolManager.Create<FollowingParticle>(particlePrefab, targetObjects[i].transform.position, Quaternion.identity);
                    newParticle.target = tr;
                }
                lastParticleSpawn = 0;
            }
            lastParticleSpawn += Time.deltaTime;
        }
    }

    void OnDestroy()
    {
        targetObjects = null;
    }
}
/// <summary>
/// Clears and replays the particle system on every enable, then passes the object to
/// IxnenexPoolManager.Return once main.duration seconds have passed. Particles still alive at that
/// point are not waited for.
/// </summary>
public class ParticleResetter : MonoBehaviour
{
    public ParticleSystem activeSystem;

    private float maxLifeTime;
    private float currentLifeTime;

    private void OnEnable()
    {
        // The duration is read on enable, so changes to it take effect from the next enable.
        maxLifeTime = activeSystem.main.duration;
        currentLifeTime = 0;
        activeSystem.Clear();
        activeSystem.Play();
    }

    void Update()
    {
        currentLifeTime += Time.deltaTime;
        if (currentLifeTime >= maxLifeTime)
        {
            IxnenexPoolManager.Return(this.gameObject);
        }
    }
}

/// <summary>
/// Draws horizontal beam lines from the source, sizes a particle burst to the beam length, then
/// fades the lines out over the particles' start lifetime.
/// </summary>
public class RailgunEffect : WeaponEffect2DBase
{
    /// <summary>
    /// Beam length used when there is no target: 640 units along +x.
    /// </summary>
    static readonly Vector2 NO_HIT_RAY_LENGHT = new Vector2(640, 0);

    public ParticleSystem ps;
    public LineRenderer[] lr;
    float[] lWidth;
    ParticleSystem.ShapeModule shapeModule;
    Coroutine fireRoutine;

    private ParticleSystem.Particle[] particles;

    int burstCount;
    ParticleSystem.Burst rayBurst;

    // Use this for initialization
    void Start()
    {
        // Records each LineRenderer's authored width and zeroes it so the beams stay hidden until
        // fired. burstCount keeps burst 0's full maxCount as the count for a full-length beam.
        // PlayEffect reads these arrays, so it needs Start to have run first.
        lWidth = new float[lr.Length];
        shapeModule = ps.shape;
        rayBurst = ps.emission.GetBurst(0);
        for (int i = 0; i < lr.Length; i++)
        {
            lWidth[i] = lr[i].widthMultiplier;
            lr[i].widthMultiplier = 0;
        }
        particles = new ParticleSystem.Particle[ps.main.maxParticles];
        burstCount = rayBurst.maxCount;
    }

    public override void PlayEffect(Vector2 source)
    {
        PlayEffect(source, source + NO_HIT_RAY_LENGHT);
    }

    public override void PlayEffect(Vector2 source, Vector2 target)
    {
        // Firing again cancels the running fade, so the new shot starts at full width.
        if (fireRoutine != null)
        {
            StopCoroutine(fireRoutine);
        }
        ps.Stop();
        for (int i = 0; i < lr.Length; i++)
        {
            lr[i].widthMultiplier = lWidth[i];
            lr[i].SetPosition(0, source);
            // The end point uses source.y, so the beam stays horizontal whatever target.y is.
            lr[i].SetPosition(1, new Vector2(target.x, source.y));
        }
        // Centres the emission shape at half the beam length on x and stretches its z scale to the
        // whole length.
        shapeModule.position = new Vector3((Mathf.Abs(target.x - source.x) * 0.5f), shapeModule.position.y, shapeModule.position.z);
        shapeModule.scale = new Vector3(shapeModule.scale.x, shapeModule.scale.y, Mathf.Abs(target.x - source.x));
        // The lerp factor is length × 1.25 / 640, clamped to 1. Example: a length of 256 gives
        // 0.5, so 0.05 + 0.95 × 0.5 = 0.525 of burstCount. Lengths of 512 or more give the full
        // count, and zero length gives 5%.
        rayBurst.maxCount = (short)(Mathf.Lerp(0.05f, 1, Mathf.Abs(target.x - source.x) * 1.25f / NO_HIT_RAY_LENGHT.x) * burstCount);
        ps.emission.SetBurst(0, rayBurst);
        ps.Play();
        fireRoutine = StartCoroutine(FireRoutine(ps.main.startLifetimeMultiplier));
    }

    /// <summary>
    /// Narrows every line linearly from full width to zero over t seconds. After the first frame,
    /// it reads the emitted particles once and scales their remaining lifetimes by x position.
    /// </summary>
    IEnumerator FireRoutine(float t)
    {
        float dt = 0;
        bool processedParticles = false;
        while (dt < t)
        {
            dt += Time.deltaTime;
            // Example: t 0.5 and dt 0.125 give lerpT 0.75, so each line is at three quarters of
            // its width.
            float lerpT = (t - dt) / t;
            for (int i = 0; i < lr.Length; i++)
            {
                lr[i].widthMultiplier = lWidth[i] * lerpT;
            }
            yield return null;
            // Processing waits one frame so the burst started by ps.Play has been emitted.
            if (!processedParticles)
            {
                int pCount = ps.GetParticles(particles);
                if (pCount > 0)
                {
                    float minPos = float.MaxValue;
                    float maxPos = float.MinValue;
                    for (int i = 0; i < pCount; i++)
                    {
                        if (particles[i].position.x < minPos)
                            minPos = particles[i].position.x;
                        if (particles[i].position.x > maxPos)
                            maxPos = particles[i].position.x;
                    }
                    for (int i = 0; i < pCount; i++)
                    {
                        // Particles at minPos keep 75% of their remaining lifetime. The factor
                        // rises with (x − minPos) / maxPos, and Lerp clamps it at 1. Example:
                        // minPos 0, maxPos 400 and x 200 give 0.5, so the factor is 0.875.
                        particles[i].remainingLifetime *= Mathf.Lerp(0.75f, 1, (particles[i].position.x - minPos) / maxPos);
                    }
                    ps.SetParticles(particles, pCount);
                }
                processedParticles = true;
            }
        }

        for (int i = 0; i < lr.Length; i++)
        {
            lr[i].widthMultiplier = 0;
        }
        // Null marks that no fade is running, so the next PlayEffect skips StopCoroutine.
        fireRoutine = null;
    }
}

/// <summary>
/// On each enable, picks a random sprite and, if a collider is set, sets its radius to half the
/// sprite's bounds width.
/// </summary>
public class RandomSpriteChooser : MonoBehaviour
{
    public Sprite[] availableSprites;
    public SpriteRenderer sr;
    public CircleCollider2D currentCollider;

    private void OnEnable()
    {
        sr.sprite = availableSprites[Random.Range(0, availableSprites.Length)];
        if (currentCollider != null)
        {
            Vector2 spriteSize = sr.sprite.bounds.size;
            currentCollider.radius = spriteSize.x / 2f;
        }
    }
}

/// <summary>
/// Cycles sprites on a UI Image using unscaled time, so it keeps animating while Time.timeScale is
/// 0. After each full cycle it adds a random pause.
/// </summary>
[RequireComponent(typeof(Image))]
public class SimpleImageAnimator : MonoBehaviour
{
    public Sprite[] sequence;

    public float frameTime = 0.2f;
    public int index = 0;

    public float delay;
    public float delayMax;


    private float currentTime;
    private float currentDelay;
    private Image targetImage;

    // Use this for initialization
    void Start()
    {
        targetImage = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        currentTime += Time.unscaledDeltaTime;

        // After a wrap, currentDelay lengthens how long frame 0 is shown. Example: frameTime 0.2
        // and a delay range of 1 to 2 hold frame 0 for 1.2 to 2.2 seconds.
        if (currentTime > frameTime + currentDelay)
        {
            index++;
            if (index >= sequence.Length)
            {
                index = 0;
                currentDelay = Random.Range(delay, delayMax);
            }
            else
            {
                currentDelay = 0;
            }

            targetImage.sprite = sequence[index];
            currentTime = 0;
        }
    }
}

/// <summary>
/// Same cycling on a SpriteRenderer, but driven by scaled deltaTime, so it stops when time is
/// paused. A delay of 0 skips the random pause even if delayMax is set.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SimpleSpriteRendererAnimator : MonoBehaviour
{
    public Sprite[] sequence;

    public float frameTime = 0.2f;
    public int index = 0;

    public float delay;
    public float delayMax;


    private float currentTime;
    private float currentDelay;
    private SpriteRenderer targetRenderer;

    // Use this for initialization
    void Start()
    {
        targetRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        currentTime += Time.deltaTime;

        if (currentTime > frameTime + currentDelay)
        {
            index++;
            if (index >= sequence.Length)
            {
                index = 0;
                if (delay != 0)
                {
                    currentDelay = Random.Range(delay, delayMax);
                }
                else
                {
                    currentDelay = 0;
                }
            }
            else
            {
                currentDelay = 0;
            }

            targetRenderer.sprite = sequence[index];
            currentTime = 0;
        }
    }
}

/// <summary>
/// Contract for weapon visuals: PlayEffect with a source only, or with a source and a target.
/// RailgunEffect turns the source-only call into a fixed-length shot.
/// </summary>
public abstract class WeaponEffect2DBase : MonoBehaviour
{
    public abstract void PlayEffect(Vector2 source);
    public abstract void PlayEffect(Vector2 source, Vector2 target);
}
