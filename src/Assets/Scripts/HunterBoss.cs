/*
 * A boss whose behaviour is chosen by the stage field, which Update reads each frame. Init starts
 * Appear, which slides the boss in and switches to Movement, where Update launches
 * FireStage1Lasers. That coroutine ends by setting Choosing, and from then on Update starts one of
 * three attack coroutines at random; each sets its own stage and returns to Choosing when it
 * finishes. Separately, Update spawns smoke explosions and reddens the sprite as HP drops.
 * BossDeath stops all coroutines, starts the defeat conversation and runs BossDeathProcess, which
 * plays a shrinking explosion sequence, calls the death callback and destroys the object.
 */
using System;
using System.Collections;
using UnityEngine;

public class HunterBoss : MonoBehaviour
{
    public delegate void BossDeathCallback();
    private enum MovementDirection
    {
        UP,
        DOWN
    }
    private enum Stage
    {
        Appearance,
        Choosing,
        Movement,
        LaserSweep,
        CirclingSweep,
        MissileSweep,
        Dead
    }

    private LevelEvents lEvents;

    private BossDeathCallback bossDeathCallback;

    private Damageable damageable;

    private SpriteRenderer sr;

    private Collider2D bossColider;

    public LaserRay[] possibleLaserRays;

    public LaserRay[] aimingLaserRays;

    public GameObject circlingWeapon;

    public GameObject missileWeapon;

    public GameObject straightForwardWeapon;

    public GameObject[] exhausts;

    /// <summary>
    /// Movement schedules the stage-one laser, Choosing starts an attack, and every other value
    /// leaves control to whichever coroutine is running.
    /// </summary>
    private Stage stage;

    private const float APPEAR_TIME = 4f;

    public float LASER_FIRE_INTERVAL = 8f;

    public float CIRCLING_TIME = 12f;

    public float MISSILE_TIME = 6f;

    public float CIRCLING_SPEED = 0.25f;

    public float CIRCLING_RADIUS = 150f;

    public float LASER_SWEEP_PREPARATION_TIME = 2f;

    public float LASER_SWEEP_TIME = 10f;

    private float lastLaserFire;

    /// <summary>
    /// Seconds until the next smoke explosion. Because it starts at 0, the first one appears on the
    /// first frame with HP under 75%.
    /// </summary>
    private float lastExplosion;

    public IEnumerator Appear()
    {
        // ASSUME OUT OF THE MAP LAYER
        circlingWeapon.gameObject.SetActive(false);
        // The boss slides from (120, -160) to (220, 0) over APPEAR_TIME seconds, then turns to 90°
        // at 90° per second.
        Vector3 targetPosition = new Vector3(220f, 0f, 0f);
        Vector3 basePosition = new Vector3(120f, -160f, 0f);
        float t = 0f;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(basePosition, targetPosition, t / APPEAR_TIME);
            yield return null;
        }
        lEvents.db.Show("boss2", "oxelg_captain", "hunter_appeared");
        transform.position = targetPosition;
        // Switching to Movement here lets Update start firing while the turn below is still
        // running.
        this.stage = Stage.Movement;
        Quaternion baseLocation = Quaternion.Euler(0f, 0f, 0f);
        Quaternion targetLocation = Quaternion.Euler(0f, 0f, 90f);
        t = 0f;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            // Rotates until z passes 90, then snaps to exactly 90 and ends; the APPEAR_TIME loop
            // only limits how long this may take.
            if (transform.rotation.eulerAngles.z < 90f)
            {
                transform.Rotate(0f, 0f, 90f * Time.deltaTime);
                if (transform.rotation.eulerAngles.z > 90f)
                {
                    transform.rotation = targetLocation;
                    yield break;
                }
            }
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Update reads damageable and sr, which are only assigned here, so Init must run before the
    /// boss's first Update.
    /// </summary>
    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        lEvents = _lEvents;
        stage = Stage.Appearance;
        StartCoroutine(Appear());
        damageable = GetComponent<Damageable>();
        damageable.Init();
        sr = GetComponent<SpriteRenderer>();
        bossDeathCallback = _bossDeathCallback;
        bossColider = GetComponent<Collider2D>();
        damageable.deathCallbacks.Add(BossDeath);
    }

    // Use this for initialization
    void Start()
    {

    }

    public IEnumerator FireStage1Lasers()
    {
        possibleLaserRays[0].TurnOn();
        yield return new WaitForSeconds(4f); // SYNC WITH LASER INTERVAL AND FIRE DURATION
        possibleLaserRays[0].TurnOff(false);
        // Ending in Choosing hands control to the random patterns. This coroutine takes 4 s and
        // the default LASER_FIRE_INTERVAL is 8 s, so with default values Movement fires this laser
        // once.
        stage = Stage.Choosing;
        yield break;
    }

    /// <summary>
    /// Update calls this on every frame spent in Choosing. StartCoroutine runs a coroutine
    /// immediately up to its first yield, and each pattern sets its stage before that yield, so
    /// only one pattern starts.
    /// </summary>
    public void StartRandomWeaponPattern()
    {
        // Fire chosen weapon
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                StartCoroutine(LaserSweep());
                break;
            case 1:
                StartCoroutine(CircleSweep());
                break;
            case 2:
                StartCoroutine(MissileSweep());
                break;
        }
    }

    private IEnumerator CircleSweep()
    {
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one * 0.5f, 0.25f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one * 0.5f, 0.25f));
        Quaternion initialRotation = transform.rotation;

        circlingWeapon.gameObject.SetActive(true);
        straightForwardWeapon.gameObject.SetActive(true);
        this.stage = Stage.CirclingSweep;
        float t = 0f;
        // Atan2 measures from +x, but the positions below put sin on x and cos on y. For the boss
        // at (220, 0) the angle is 0, so the circle starts at (0, CIRCLING_RADIUS).
        float _angle = Mathf.Atan2(transform.position.y, transform.position.x);
        Vector3 startingPos = transform.position;
        Vector3 targetPos = new Vector3(Mathf.Sin(_angle), Mathf.Cos(_angle)) * CIRCLING_RADIUS;
        while (t < 2f)
        { // TAKE CIRCLING POSITION SMOOTHLY

            transform.position = Vector3.Lerp(startingPos, targetPos, t / 2f);
            t += Time.deltaTime;
            yield return null;
        }
        t = 0f;
        while (t < this.CIRCLING_TIME)
        {
            t += Time.deltaTime;
            // The angle grows by CIRCLING_SPEED radians per second around the world origin; with
            // the defaults, 0.25 over 12 s covers 3 radians, about 172°.
            _angle += this.CIRCLING_SPEED * Time.deltaTime;
            Vector2 offset = new Vector2(Mathf.Sin(_angle), Mathf.Cos(_angle)) * this.CIRCLING_RADIUS;
            transform.position = Vector2.zero + offset;
            // Turns the boss 90° past the direction from the origin to itself, perpendicular to
            // the radius.
            transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(transform.position.y, transform.position.x) * Mathf.Rad2Deg + 90f);
            yield return null;
        }

        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one, 0.75f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one, 0.75f));
        Quaternion currentRotation = transform.rotation;
        t = 0f;
        while (t < 1f)
        { // TAKING BACK STRAIGHT ON
            t += Time.deltaTime;
            // Only the rotation is restored. The boss stays where the circle ended, and the next
            // pattern starts from there.
            transform.rotation = Quaternion.Lerp(currentRotation, initialRotation, Mathf.Min(t, 1f));
            yield return null;
        }
        circlingWeapon.gameObject.SetActive(false);
        straightForwardWeapon.gameObject.SetActive(false);
        this.stage = Stage.Choosing;
        yield break;
    }

    private IEnumerator MissileSweep()
    {
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one * 0.2f, 0.75f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one * 0.2f, 0.75f));
        this.stage = Stage.MissileSweep;
        missileWeapon.gameObject.SetActive(true);
        // TAKE UP POSITION FOR MISSILE SPAWN
        Vector3 startingPos = transform.position;
        // While missileWeapon is active, the boss eases to the world origin and zero rotation over
        // 1.5 s, holds there for MISSILE_TIME, then eases back to its starting position and
        // rotation over 1 s.
        Vector3 targetPos = new Vector3(0, 0);
        Quaternion initialRotation = transform.rotation;
        Quaternion targetRotation = Quaternion.Euler(0f, 0f, 0f);
        Debug.Log("Starting Pos");
        Debug.Log(startingPos.x + ":" + startingPos.y);
        float t = 0f;
        while (t < 1.5f)
        {
            t += Time.deltaTime;
            transform.rotation = Quaternion.Lerp(initialRotation, targetRotation, Mathf.SmoothStep(0f, 1f, t / 1.5f));
            transform.position = Vector3.Lerp(startingPos, targetPos, Mathf.SmoothStep(0f, 1f, t / 1.5f));
            yield return null;
        }
        t = 0f;
        while (t < this.MISSILE_TIME)
        {
            t += Time.deltaTime;
            yield return null;
        }
        Quaternion currentRotation = transform.rotation;
        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime;
            transform.rotation = Quaternion.Lerp(targetRotation, initialRotation, Mathf.SmoothStep(0f, 1f, t));
            transform.position = Vector3.Lerp(targetPos, startingPos, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
        missileWeapon.gameObject.SetActive(false);
        this.stage = Stage.Choosing;
        yield break;
    }

    public IEnumerator LaserSweep()
    {
        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one, 0.75f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one, 0.75f));
        this.stage = Stage.LaserSweep;
        float t = 0f;
        while (t < 0.5f)
        {
            t += Time.deltaTime;
            // The allowed step is t·1440·deltaTime degrees, so the turn speeds up over time. The
            // snap after the loop ensures exactly 90° even if the 0.5 s runs out first.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0f, 0f, 90f), t * 360f * 4f * Time.deltaTime);
            yield return null;
        }
        transform.rotation = Quaternion.Euler(0f, 0f, 90f);
        // Only indices 1 and 2 take part in the sweep; possibleLaserRays[0] is the one
        // FireStage1Lasers uses.
        for (int i = 1; i < 3; i++)
        {
            aimingLaserRays[i].TurnOn(); // TURN ON AIMING RAYS
        }
        t = 0f;
        while (t < LASER_SWEEP_PREPARATION_TIME)
        {
            t += Time.deltaTime;
            yield return null;
        }
        for (int i = 1; i < 3; i++)
        {
            aimingLaserRays[i].TurnOff(false);
            possibleLaserRays[i].TurnOn();
        } // TURN OFF ARIMG AND TURN ON FIRING

        t = 0f;
        // A random starting direction. The boss then moves vertically at 50 units per second,
        // reversing once it passes y = 170 or y = -170, for LASER_SWEEP_TIME seconds.
        MovementDirection mDir = UnityEngine.Random.Range(0, 2) > 0 ? MovementDirection.UP : MovementDirection.DOWN;

        while (t < LASER_SWEEP_TIME)
        {
            t += Time.deltaTime;
            if (mDir == MovementDirection.UP)
            {
                transform.position += new Vector3(0f, Time.deltaTime * 50f);
                if (transform.position.y > 170f)
                {
                    mDir = MovementDirection.DOWN;
                }
            }
            else
            {
                transform.position -= new Vector3(0f, Time.deltaTime * 50f);
                if (transform.position.y < -170f)
                {
                    mDir = MovementDirection.UP;
                }
            }
            yield return null;


        }
        for (int i = 1; i < 3; i++)
        {
            possibleLaserRays[i].TurnOff(false);
        }
        // A two-second pause with the lasers off before the next pattern is chosen; the boss keeps
        // whatever y the sweep ended at.
        yield return new WaitForSeconds(2f);
        stage = Stage.Choosing;
        yield break;
    }

    // Update is called once per frame
    void Update()
    {
        if (stage == Stage.Movement)
        { // WHILE ON MOVEMENT, MANAGE LASERS
            // lastLaserFire starts at 0, so the first laser fires on the first Movement frame.
            lastLaserFire -= Time.deltaTime;
            if (lastLaserFire <= 0f)
            {
                lastLaserFire = LASER_FIRE_INTERVAL;
                StartCoroutine(FireStage1Lasers());
            }
        }
        else if (stage == Stage.Choosing)
        {
            StartRandomWeaponPattern();
        }

        if (damageable.getHpPercentage() < 0.75f)
        {
            lastExplosion -= Time.deltaTime;
            if (lastExplosion < 0.01f)
            {
                // The int overload of Random.Range excludes its maximum, so the offsets run from
                // -24 to 23. The explosion's scale is 10–15% of the boss's x scale.
                GameObject ins = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-24, 24), transform.position.y + UnityEngine.Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
                float sc = transform.localScale.x * UnityEngine.Random.Range(0.1f, 0.15f);
                ins.transform.localScale = new Vector3(sc, sc);
                // The delay shrinks with HP: at 60% HP it is 0.9 s, and from about 17% HP down the
                // 0.25 s floor applies.
                lastExplosion = Mathf.Max(1.5f * damageable.getHpPercentage(), 0.25f);
            }
        }
        if (damageable.getHpPercentage() < 0.5f)
        {
            // Green and blue fall linearly from 1 at 50% HP to 0 at 0% HP; at 25% HP the colour is
            // (1, 0.5, 0.5).
            float blend = damageable.getHpPercentage() / 0.5f;
            sr.color = new Color(1f, blend, blend, 1f);
        }
    }

    public void BossDeath(GameObject deadObject)
    {
        // Stops the running attack, Appear and any exhaust rescaling, so nothing else moves the
        // boss during the death sequence.
        this.StopAllCoroutines();
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_2_DEAD);
        lEvents.StartConversation(
            new ConversationManager.Converastion(
            new ConversationManager.ConversationLine[] {
                new ConversationManager.ConversationLine("oxelg_captain", "boss2", "space_level_2_boss_defeated", DialogBox.ActiveBgType.Dying),
                lEvents.GetRandomBossDefeatedLine()
            }, false, null, true), false);
        StartCoroutine(BossDeathProcess());
    }

    public IEnumerator BossDeathProcess()
    {
        // Dead matches neither branch in Update, so no new attack starts, while the HP-based
        // explosions and tint keep running.
        stage = Stage.Dead;
        bossColider.enabled = false;
        for (int i = 1; i < 3; i++)
        {
            aimingLaserRays[i].TurnOff(true);
            possibleLaserRays[i].TurnOff(true);
        }

        


        // GetComponentsInChildren without includeInactive only finds controllers on active
        // objects.
        foreach (UbhShotCtrl shotCtrl in GetComponentsInChildren<UbhShotCtrl>())
        {
            shotCtrl.enabled = false;
        }

        float t = 0f;
        float lastExpl = 0f;
        while (t < 2f)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            // Over 2 s the boss shrinks from scale 1 to 0.7 while an explosion spawns every 0.25
            // s, each smaller than the last, from 0.4 down to 0.2. At t = 1 the boss is at 0.85
            // and a new explosion at 0.3.
            float lScale = 1f - t / 2f * 0.3f;
            transform.localScale = new Vector3(lScale, lScale);
            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                GameObject ins = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                lScale = t / 2f;
                ins.transform.localScale = new Vector3(0.4f - 0.2f * lScale, 0.4f - 0.2f * lScale);
            }
            yield return null;
        }

        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        EffectDirector.activeDirector.camera.Shake(8f, 1f, true);
        // The callback is optional; the object is destroyed right after it.
        if (bossDeathCallback != null)
        {
            bossDeathCallback();
        }

        Destroy(gameObject);
    }
}
