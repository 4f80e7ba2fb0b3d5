/*
 * Drives a boss that rises into view and then alternates between two phases: a roaming phase,
 * where it spins and bounces inside a camera-derived rectangle, and a shooting phase, where it
 * circles a fixed point with cannons shown. Update advances whichever phase is active using the
 * shared lastAction timer, and applies health-based explosions and a red tint. Coroutines take
 * over for scripted moves by changing stage. Init must run first: it starts the entrance, sets up
 * health and registers death callbacks on the boss and on its stage1turrets. Losing every
 * stage-one turret sends the boss to a background position, and its own death plays a shrinking
 * explosion sequence before the supplied callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotatingBoss : MonoBehaviour {
    public Damageable[] turrets;
    public Vector3 staticPosition;
    public GameObject[] cannons;
    public GameObject guardshipPrefab;
    public GameObject fighterPrefab;
    public SpriteRenderer sr;

    [HideInInspector]
    public Damageable damageable;

    private LevelEvents lEvents;

    /// <summary>
    /// Update moves the boss itself only in Rotation and Shooting; the other stages leave position
    /// to the coroutines or hold still.
    /// </summary>
    private enum Stage : int {
        Appearance = 0,
        Rotation,
        Shooting,
        TakeBackgroundPosition,
        GuardshipCover,
        TakeCenterPosition,
        LastStand,
        Dead
    }

    private Stage stage;
    private Stage lastStage;
    private float stageTime;
    /// <summary>
    /// Seconds spent in the current Rotation or Shooting phase. Both phases advance only while it
    /// is below ACTION_TIME, and each phase change resets it to zero.
    /// </summary>
    private float lastAction;
    /// <summary>
    /// Roaming speed multiplier: it grows by one per second of roaming up to 10, and returns to 1
    /// whenever the boss hits the bounds.
    /// </summary>
    private float accumulatedSpeed = 1f;
    private const float ACTION_TIME = 20f;
    private const float TURN_SPEED = 30f;
    private float TURN_TIME = 2f;
    private const float MOVEMENT_SPEED = 50f;
    private const float APPEAR_TIME = 4f;

    public delegate void BossDeathCallback();
    private BossDeathCallback bossDeathCallback;

    /// <summary>
    /// Init wires each of these turrets to Stage1TurretDeath.
    /// </summary>
    public Damageable[] stage1turrets;

    /// <summary>
    /// Order matters: a bounce adds 3 and wraps modulo 8, so the values must stay a ring from 0 to
    /// 7.
    /// </summary>
    enum MOVE_DIRECTION : ushort {
        S = 0, SE, E, NE, N, NW, W, SW
    }
    private MOVE_DIRECTION currentDirection;
    private const float FIGHTER_SPAWN_DELAY = 4f;
    private float lastFighterSpawn;
    private float lastExplosion;
    private List<GameObject> guardianShips = new List<GameObject>(4);
    /// <summary>
    /// Camera rectangle inset by 45 units per side. GetMovementVector refreshes it, and Update uses
    /// it as the bounce boundary.
    /// </summary>
    private Bounds cameraBounds;
    private Vector3 currentMovementVector;
    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback) {
        lEvents = _lEvents;
        stage = Stage.Appearance;
        StartCoroutine(Appear());
        damageable = GetComponent<Damageable>();
        damageable.Init();
        // The health adjustments run in this order, so in multiplayer the half-hp amount is
        // computed after any insane-mode adjustment.
        if(Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE) {
            damageable.AdjustHp(50f);
        }
        if(Session.getInstance().currentPlayerAmount > 1) {
            damageable.AdjustHp(damageable.getHp() / 2f);
        }
        sr = GetComponent<SpriteRenderer>();
        for (int i = 0; i < stage1turrets.Length; i++) {
            stage1turrets[i].Init();
            stage1turrets[i].deathCallbacks.Add(Stage1TurretDeath);
        }
        bossDeathCallback = _bossDeathCallback;
        damageable.deathCallbacks.Add(BossDeath);
    }

    void Stage1TurretDeath(GameObject turret) {
        // The count starts at the total and drops once for each turret that is inactive after the
        // dead one is hidden, so it reaches zero only when every stage-one turret is gone,
        // whichever died last.
        int undestroyedTurretCount = stage1turrets.Length;
        for (int i = 0; i < stage1turrets.Length; i++) {
            if(stage1turrets[i].gameObject == turret) {
                turret.SetActive(false);
                GameObject aux = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, turret.transform.position, UIUtil.RandomAngle());
                aux.transform.localScale = new Vector3(0.25f, 0.25f);
            }
            if (!stage1turrets[i].gameObject.activeInHierarchy) {
                undestroyedTurretCount--;
            }
        }
        if(undestroyedTurretCount == 0) {
            stage = Stage.TakeBackgroundPosition;
            StartCoroutine(TakeBgPos());
        }
    }
    
	void Start () {
	}

    private void EnableCannons() {
        for (int i = 0; i < cannons.Length; i++) {
            // More cannons appear as health falls. With 4 cannons, full health gives i < 1, so
            // only cannon 0 is shown; 50% health gives i < 3, so cannons 0 to 2; near zero health
            // all four are shown.
            if (i < cannons.Length * (1 - damageable.getHpPercentage()) + 1) {
                cannons[i].gameObject.SetActive(true);
                StartCoroutine(UIUtil.Rescale(cannons[i], Vector3.one, 0.2f));
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
		if(lastAction < ACTION_TIME) {
            lastAction += Time.deltaTime;
            if (stage == Stage.Rotation) {
                
                accumulatedSpeed += Time.deltaTime;
                if (accumulatedSpeed > 10f) accumulatedSpeed = 10f;
                // Spin rate is lastAction * 20 degrees per second, so it reaches 200°/s after 10
                // seconds.
                transform.Rotate(0f, 0f, lastAction * ACTION_TIME  * Time.deltaTime);
                // Speed is lastAction * accumulatedSpeed * 5 along currentMovementVector. Two
                // seconds in, with accumulatedSpeed at 3, that gives 30 units per second.
                transform.position += currentMovementVector * lastAction * Time.deltaTime * accumulatedSpeed * 5f;
                if (transform.position.x >= cameraBounds.max.x || transform.position.x <= cameraBounds.min.x
                || transform.position.y >= cameraBounds.max.y || transform.position.y <= cameraBounds.min.y) {
                    accumulatedSpeed -= 5f;
                    if (accumulatedSpeed < 1f) accumulatedSpeed = 1f;
                    Debug.Log("Out of bounds");
                    accumulatedSpeed = 1f;
                    transform.position = new Vector3(cameraBounds.ClosestPoint(transform.position).x
                        , cameraBounds.ClosestPoint(transform.position).y);
                    // Turns three steps around the ring: E (2) becomes NW (5), and W (6) wraps to
                    // SE (1).
                    currentDirection = (MOVE_DIRECTION)(((ushort)currentDirection + 3) % 8);
                    currentMovementVector = GetMovementVector();
                    Debug.Log("Current Movement Vector:" + currentMovementVector);
                }
                
                // After 20 seconds of roaming, the boss freezes at its current spot, which
                // Shooting then circles, and shows cannons for its current health.
                if (lastAction >= ACTION_TIME) {
                    stage = Stage.Shooting;
                    staticPosition = transform.position;
                    lastAction = 0f;
                    EnableCannons();
                }
            }
            else if (stage == Stage.Shooting) {
                // Circles staticPosition at radius 5 and 5 radians per second, about one lap every
                // 1.26 s. z is forced to 0.
                transform.position = new Vector3(staticPosition.x + 5f * Mathf.Sin(lastAction * 5f), staticPosition.y + 5f * Mathf.Cos(lastAction * 5f));
                if (lastAction > ACTION_TIME) {
                    startRotation();
                }
            }
        }
        // Below 75% health, explosions come faster as health drops: the next delay is 1.5 * hp
        // fraction with a 0.25 s floor, so 0.9 s at 60% health. The integer Random.Range gives
        // offsets from -24 to 23.
        if (damageable.getHpPercentage() < 0.75f) {
            lastExplosion -= Time.deltaTime;
            if(lastExplosion < 0.01f) {
                GameObject e = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab,
                        new Vector3(transform.position.x + Random.Range(-24, 24),
                            transform.position.y + Random.Range(-24, 24), transform.position.z),
                        UIUtil.RandomAngle());
                float explosionScale = transform.localScale.x * Random.Range(0.1f, 0.15f);
                e.transform.localScale = new Vector3(explosionScale, explosionScale);
                lastExplosion = Mathf.Max(1.5f * damageable.getHpPercentage(), 0.25f);
            }
        }
        // Red stays full while green and blue follow health: at 25% health both are 0.5.
        if(damageable.getHpPercentage() < 0.5f) {
            float colorRange = damageable.getHpPercentage() / 0.5f;
            sr.color = new Color(1f, colorRange, colorRange, 1f);
            
        }
	}

    /// <summary>
    /// Rises from (120, -200) to (120, 0) over APPEAR_TIME, shows the intro dialogue, and starts
    /// roaming heading E, which replaces the random direction startRotation chose.
    /// </summary>
    public IEnumerator Appear() {
        Vector3 targetPosition = new Vector3(120, 0, 0);
        Vector3 basePosition = new Vector3(120, -200, 0);
        float t = 0;
        while (t < APPEAR_TIME) {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(basePosition, targetPosition, t / APPEAR_TIME);
            yield return null;
        }
        lEvents.db.Show("boss5", "oxelg_captain", "ground_level_1_boss_intro", null, false, 1f);
        transform.position = targetPosition;
        startRotation();
        currentDirection = MOVE_DIRECTION.E;
        currentMovementVector = GetMovementVector();
        yield break;
    }

    Vector3 GetMovementVector() {
        cameraBounds = CameraExtensions.OrthographicBounds(Camera.main, 0);
        
        cameraBounds.min += new Vector3(45, 45);
        cameraBounds.max -= new Vector3(45, 45);

        // The horizontal axis is flipped: E gives negative x and W gives positive x, while N is
        // +y. Diagonals use 0.7 components, a length of about 0.99.
        if (currentDirection == MOVE_DIRECTION.E) {
            return new Vector3(-1, 0);
        }
        else if (currentDirection == MOVE_DIRECTION.NE) {
            return new Vector3(-0.7f, 0.7f);
        }
        else if (currentDirection == MOVE_DIRECTION.N) {
            return new Vector3(0, 1f);
        }
        else if (currentDirection == MOVE_DIRECTION.NW) {
            return new Vector3(0.7f, 0.7f);
        }
        else if (currentDirection == MOVE_DIRECTION.W) {
            return new Vector3(1f, 0f);
        }
        else if (currentDirection == MOVE_DIRECTION.SW) {
            return new Vector3(0.7f, -0.7f);
        }
        else if (currentDirection == MOVE_DIRECTION.S) {
            return new Vector3(0, -1f);
        }
        else if (currentDirection == MOVE_DIRECTION.SE) {
            return new Vector3(-0.7f, -0.7f);
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Waits the same 0.2 s as the shrink before deactivating, so the scale-down finishes first.
    /// </summary>
    IEnumerator DisableCannons() {
        for (int i = 0; i < cannons.Length; i++) {
            StartCoroutine(UIUtil.Rescale(cannons[i], Vector3.zero, 0.2f));
        }
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < cannons.Length; i++) {
            cannons[i].gameObject.SetActive(false);
        }
    }
    void startRotation() {
        StartCoroutine(DisableCannons());
        lastStage = stage;
        stage = Stage.Rotation;
        lastAction = 0f;
        // The integer Random.Range excludes 8, so any direction from 0 to 7 can be picked.
        currentDirection = (MOVE_DIRECTION)Random.Range(0, 8);
        currentMovementVector = GetMovementVector();
    }

    /// <summary>
    /// Turns to -90° over TURN_TIME, glides to (165, 0) over APPEAR_TIME, turns to +90°, pauses
    /// half a second, then returns to Shooting. Each lerp factor is taken before t advances, so
    /// each value is snapped after its loop.
    /// </summary>
    public IEnumerator TakeBgPos() {
        Quaternion currentRotation = transform.rotation;
        float t = 0;
        while (t < TURN_TIME) {
            transform.rotation = Quaternion.Lerp(currentRotation, Quaternion.Euler(0, 0, -90), t / TURN_TIME);
            t += Time.deltaTime;
            yield return null;
        }
        transform.rotation = Quaternion.Euler(0f, 0f, -90f);
        Vector3 currentPos = transform.position;
        Vector3 finalPos = new Vector3(165f, 0f);
        t = 0;
        while(t < APPEAR_TIME) {
            transform.position = Vector3.Lerp(currentPos, finalPos, t / APPEAR_TIME);
            t += Time.deltaTime;
            yield return null;
        }
        transform.position = finalPos;
        currentRotation = transform.rotation;
        t = 0;
        while (t < TURN_TIME) {
            transform.rotation = Quaternion.Lerp(currentRotation, Quaternion.Euler(0, 0, 90), t / TURN_TIME);
            t += Time.deltaTime;
            yield return null;
        }
        transform.rotation = Quaternion.Euler(0, 0, 90);
        t = 0;
        while (t < 0.5f) {
            t += Time.deltaTime;
            yield return null;
        }
        stage = Stage.Shooting;
        stageTime = 0f;
    }

    /// <summary>
    /// Moves to (165, 0) over TURN_TIME, then enters LastStand, a stage Update's movement branches
    /// do not handle.
    /// </summary>
    public IEnumerator TakeCenterPosition() {
        Vector3 startingPos = transform.position;
        Vector3 targetPos = new Vector3(165, 0);
        float t = 0;
        while (t < TURN_TIME) {
            transform.position = Vector3.Lerp(startingPos, targetPos, t / TURN_TIME);
            t += Time.deltaTime;
            yield return null;
        }
        stage = Stage.LastStand;
        stageTime = 0f;
        yield break;
    }

    public void BossDeath(GameObject deadObject) {
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_5_DEAD);

        lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("oxelg_captain", "boss5", "ground_level_1_boss_defeated", DialogBox.ActiveBgType.Dying),
            lEvents.GetRandomBossDefeatedLine()
        }, false));

        StartCoroutine(BossDeathProcess());
    }

    public IEnumerator BossDeathProcess() {
        // Setting Dead halts Update's movement branches.
        stage = Stage.Dead;
        UbhShotCtrl[] shotCtrls = GetComponentsInChildren<UbhShotCtrl>();
        for(int i = 0; i < shotCtrls.Length; i++) {
            shotCtrls[i].enabled = false;
        }
        float t = 0f;
        float lastExpl = 0f;
        while(t < 2f) {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            // Over two seconds the boss shrinks from scale 1 to 0.7. Every 0.25 s an explosion
            // appears within -12 to 11 units, its scale falling from 0.4 to 0.2.
            float lScaleMod = 1f - (t / 2f) * 0.3f;
            transform.localScale = new Vector3(lScaleMod, lScaleMod);
            if (lastExpl < 0.01f) {
                lastExpl = 0.25f;
                GameObject aux = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab,
                        new Vector3(transform.position.x + Random.Range(-12, 12),
                            transform.position.y + Random.Range(-12, 12), transform.position.z),
                        UIUtil.RandomAngle());
                lScaleMod =  t / 2f;
                aux.transform.localScale = new Vector3(0.4f - 0.2f * lScaleMod, 0.4f - 0.2f * lScaleMod);
            }
            yield return null;
        }
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        EffectDirector.activeDirector.camera.Shake(8f, 1f, true);
        // The level's callback runs only if Init received one, and it runs just before the object
        // is destroyed.
        if(bossDeathCallback != null) {
            bossDeathCallback();
        }
        guardianShips.Clear();
        Destroy(gameObject);
    }
}
