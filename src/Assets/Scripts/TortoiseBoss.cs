/*
 * Runs a multi-phase boss whose phase is held in stage and advanced by coroutines and death
 * callbacks rather than by Update. Init must run first: it resets HP, hooks turret and boss
 * deaths, and starts Appear, which rises into place and begins circling. Destroying every
 * stage-one turret starts TakeBgPos, which repositions the boss and spawns guardships behind
 * shields. The last guardship death starts TakeCenterPosition and the final oscillating phase.
 * Update drives motion, fighter spawns, damage explosions and tint, and boss death plays
 * BossDeathProcess, invokes the callback and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TortoiseBoss : MonoBehaviour
{
    private enum Stage
    {
        Appearance,
        Movement,
        TakeBackgroundPosition,
        GuardshipCover,
        TakeCenterPosition,
        LastStand,
        Dead
    }

    public GameObject[] exhausts;
    public GameObject stage1Cannons;
    public GameObject stage2Cannons;
    public GameObject stage3Cannons;
    public ParticleAttractorSpawner stage2Shields;

    public GameObject guardshipPrefab;
    public GameObject fighterPrefab;

    public SpriteRenderer sr;

    [HideInInspector]
    public Collider2D bossColider;

    private Stage stage;

    const float TURN_SPEED = 30;
    const float MOVEMENT_SPEED = 50;

    public Damageable[] stage1turrets;

    [HideInInspector]
    public Damageable damageable;

    LevelEvents lEvents;

    private float stageTime;

    public delegate void BossDeathCallback();
    private BossDeathCallback bossDeathCallback;

    const float FIGHTER_SPAWN_DELAY = 4;
    /// <summary>
    /// Countdown in seconds to the next fighter wave. It starts at 0 on a new instance, so the
    /// first wave comes as soon as a spawning stage begins.
    /// </summary>
    private float lastFighterSpawn;
    private float lastExplosion;

    const float APPEAR_TIME = 4f;

    private List<GameObject> guardianShips = new List<GameObject>(4);
    /// <summary>
    /// Duration used for both turns in TakeBgPos and for the move in TakeCenterPosition.
    /// </summary>
    private float TURN_TIME = 2;
    /// <summary>
    /// Counter kept alongside guardianShips; reaching 0 ends the guardship phase.
    /// </summary>
    private short guardShips;

    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        lEvents = _lEvents;
        stage = Stage.Appearance;
        StartCoroutine(Appear());

        damageable = GetComponent<Damageable>();
        damageable.Init();
        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
        {
            damageable.AdjustHp(50f);
        }

        if (Session.getInstance().currentPlayerAmount > 1)
        {
            damageable.AdjustHp(damageable.getHp() / 2);
        }       

        sr = GetComponent<SpriteRenderer>();

        for(int i = 0; i < stage1turrets.Length; i++)
        {
            stage1turrets[i].Init();
            stage1turrets[i].deathCallbacks.Add(new Damageable.OnDeath(Stage1TurretDeath));
        }

        stage1Cannons.gameObject.SetActive(true);
        stage2Cannons.gameObject.SetActive(false);
        stage3Cannons.gameObject.SetActive(false);
        stage2Shields.gameObject.SetActive(false);
        bossColider = GetComponent<Collider2D>();
        // The collider stays off while appearing and circling. It is switched on only during the
        // repositioning coroutines and the last stand.
        bossColider.enabled = false;

        bossDeathCallback = _bossDeathCallback;

        damageable.deathCallbacks.Add(new Damageable.OnDeath(BossDeath));
        guardShips = 0;
        guardianShips.Clear();
    }

    private void Stage1TurretDeath(GameObject turret)
    {
        // Counts down once for every inactive turret. The dying turret is deactivated earlier in
        // the same iteration, so it is counted too: with three turrets, two already gone, the
        // third's death brings the count to 0.
        int undestroyedTurretCount = stage1turrets.Length;

        for(int i = 0; i < stage1turrets.Length; i++)
        {
            if(stage1turrets[i].gameObject == turret)
            {
                turret.SetActive(false);

                GameObject exp = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, turret.transform.position, UIUtil.RandomAngle());
                exp.transform.localScale = new Vector3(0.25f, 0.25f);
            }
            
            if(!stage1turrets[i].gameObject.activeInHierarchy)
            {
                undestroyedTurretCount--;
            }
        }

        if(undestroyedTurretCount == 0)
        {
            stage = Stage.TakeBackgroundPosition;
            StartCoroutine(TakeBgPos());
        }
    }

    void Start ()
    {
		
	}
		
	void Update ()
    {
        if(stage == Stage.Movement)
        {
            // Turning at 30°/s while moving 50 units/s along local up traces a circle of radius 50
            // / (30·π/180) ≈ 95.5, closing once every 12 s.
            transform.Rotate(0, 0, TURN_SPEED * Time.deltaTime);
            transform.Translate(Vector3.up * MOVEMENT_SPEED * Time.deltaTime);
        }
        else if(stage == Stage.GuardshipCover || stage == Stage.LastStand)
        {
            stageTime += Time.deltaTime;

            // Oscillates vertically around (165, 0) with amplitude 170 and a period of 2π ≈ 6.3 s.
            // stageTime is reset to 0 on entering each oscillating stage, so motion starts from y
            // = 0 where the boss already stands.
            transform.position = new Vector3(165, 0) + new Vector3(0, 170 * Mathf.Sin(stageTime));
        }
        

        // Fighters come in the circling, repositioning and last-stand stages, but not while
        // guardships cover the boss.
        if(stage == Stage.LastStand || stage == Stage.Movement || stage == Stage.TakeBackgroundPosition)
        {
            lastFighterSpawn -= Time.deltaTime;

            if(lastFighterSpawn <= 0)
            {
                int nums = 2;
                // Modes up to NORMAL get one fighter per wave; others get two. NORMAL also
                // stretches the delay from 4 s to 6 s.
                if(Session.getInstance().difficultyMode <= Session.DIFFICULTY_MODE.NORMAL)
                {
                    nums = 1;
                }

                for (int i = 0; i < nums; i++)
                {
                    lastFighterSpawn = FIGHTER_SPAWN_DELAY;
                    if(Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.NORMAL)
                    {
                        lastFighterSpawn *= 1.5f;
                    }
                    
                    // Each fighter in a wave is offset 80 units further right, at a random height
                    // within ±113.3 (two thirds of 170).
                    GameObject fighter = IxnenexPoolManager.Create(fighterPrefab, new Vector3(430 + 80 * i, Random.Range((2f / 3) * 170, -(2f / 3) * 170)), Quaternion.Euler(0, 0, 90));
                    Damageable fighterHandler = fighter.GetComponent<Damageable>();
                    fighterHandler.Init();

                    StraightEnemyMovement dart = fighter.GetComponent<StraightEnemyMovement>();
                    dart.Init(0, 1, 125, 0, true);

                    MasterLevelManager.InitSpawnedEnemy(fighter);
                }
            }
        }

        if (damageable.getHpPercentage() < 0.75f)
        {
            lastExplosion -= Time.deltaTime;

            if(lastExplosion < 0.01f)
            {
                // Random.Range with ints returns -24 to 23, so the offsets are whole units.
                GameObject exp = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-24, 24), transform.position.y + Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
                float expScale = transform.localScale.x * Random.Range(0.1f, 0.15f);
                exp.transform.localScale = new Vector3(expScale, expScale);
                // The interval shrinks with HP but has a floor: at 50% HP it is 0.75 s, at 10% it
                // is 0.25 s.
                lastExplosion = Mathf.Max(1.5f * damageable.getHpPercentage(), 0.25f);
            }
        }
        
        if(damageable.getHpPercentage() < 0.5f)
        {
            // Below half HP, the green and blue channels fall linearly. At 25% HP, rate = 0.5,
            // giving the tint (1, 0.5, 0.5).
            float rate = damageable.getHpPercentage() / 0.5f;
            sr.color = new Color(1, rate, rate, 1);
        }        
    }

    public IEnumerator Appear()
    {
        Vector3 targetPosition = new Vector3(120, 0, 0);
        Vector3 basePosition = new Vector3(120, -200, 0);

        float t = 0;
        // Rises from y = -200 to y = 0 over APPEAR_TIME. The position is then set exactly, since
        // the last lerp step may stop short of t = 1.
        while(t < APPEAR_TIME)
        {
            t += Time.deltaTime;

            transform.position = Vector3.Lerp(basePosition, targetPosition, t/ APPEAR_TIME);            
            yield return null;
        }

        lEvents.db.Show("boss1", "oxelg_captain", "tortoise_appeared");

        transform.position = targetPosition;

        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one * 0.3f, 0.25f));

        stage = Stage.Movement;
    }

    public IEnumerator TakeBgPos()
    {
        Quaternion currentRotation = transform.rotation;

        bossColider.enabled = true;

        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one, 0.25f));

        float t = 0;

        while (t < TURN_TIME)
        {
            // Turns from the current circling rotation to face -90° over TURN_TIME. The stage is
            // TakeBackgroundPosition, so Update does not fight these writes.
            transform.rotation = Quaternion.Lerp(currentRotation, Quaternion.Euler(0, 0, -90), (t / TURN_TIME));
            t += Time.deltaTime;
            yield return null;
        }

        transform.rotation = Quaternion.Euler(0, 0, -90);

        Vector3 currentPos = transform.position;
        Vector3 finalPos = new Vector3(120+45, 0, 0);
        t = 0;

        while (t < APPEAR_TIME)
        {
            transform.position = Vector3.Lerp(currentPos, finalPos, (t / APPEAR_TIME));
            t += Time.deltaTime;
            yield return null;
        }

        transform.position = finalPos;

        currentRotation = transform.rotation;
        t = 0;
        while (t < TURN_TIME)
        {
            transform.rotation = Quaternion.Lerp(currentRotation, Quaternion.Euler(0, 0, 90), (t / TURN_TIME));
            t += Time.deltaTime;
            yield return null;
        }

        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one * 0.3f, 0.25f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one * 0.3f, 0.25f));

        transform.rotation = Quaternion.Euler(0, 0, 90);

        stage2Cannons.gameObject.SetActive(true);
        stage2Cannons.transform.localScale = Vector3.zero;

        t = 0;
        while (t < 0.5f)
        {
            stage2Cannons.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t / 0.5f);
            t += Time.deltaTime;
            yield return null;
        }

        stage2Cannons.transform.localScale = Vector3.one;

        // The sequence lasts about 8.5 s with the collider on, so the boss may already be dead
        // here; the shield phase is only entered if it is not.
        if(damageable != null && damageable.isDead == false)
        {
            stage2Shields.gameObject.SetActive(true);

            stage = Stage.GuardshipCover;

            lEvents.db.Show("boss1", "oxelg_captain", "sky_level_boss_calling_ships");

            SpawnGuardships();

            stageTime = 0;

            bossColider.enabled = false;
        }
    }

    private void SpawnGuardships()
    {
        // Two guardships fly in from x = 370 to x = 175 at y = ±56.7. INSANE adds a second pair at
        // ±113.3.
        float y = (1f / 3) * 170;
        SpawnGuardship(370, y, 175, y);
        SpawnGuardship(370, -y, 175, -y);

        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
        {
            y = (2f / 3) * 170;
            SpawnGuardship(370, -y, 175, -y);
            SpawnGuardship(370, y , 175, y);
        }

        // The shields are given the current ship list, and are re-initialised after each guardship
        // death.
        stage2Shields.Init(ref guardianShips);
    }

    public void SpawnGuardship(float fx, float fy, float endx, float endy)
    {
        // Each guardship is registered in both guardianShips and the guardShips counter, and
        // removed from both in OnGuarshipDeath.
        GameObject guardship = IxnenexPoolManager.Create(guardshipPrefab, new Vector3(fx, fy, 0), Quaternion.Euler(0, 0, -90));
        CannonShip guardshipHandler = guardship.GetComponent<CannonShip>();
        guardshipHandler.Init(fx, fy, endx, endy, null, 2f);
        guardshipHandler.platformHandler.deathCallbacks.Add(new Damageable.OnDeath(OnGuarshipDeath));

        MasterLevelManager.InitSpawnedEnemy(guardship);

        guardianShips.Add(guardship);
        guardShips++;
    }

    public void OnGuarshipDeath(GameObject deadGuardship)
    {
        guardianShips.Remove(deadGuardship);
        stage2Shields.Init(ref guardianShips);
        guardShips--;

        if (guardShips == 0)
        {
            lEvents.db.Show("boss1", "oxelg_captain", "sky_level_boss_last_attempt", null, true);

            stage = Stage.TakeCenterPosition;
            StartCoroutine(TakeCenterPosition());
        }
    }

    public IEnumerator TakeCenterPosition()
    {
        stage2Shields.gameObject.SetActive(false);
        
        bossColider.enabled = true;

        Vector3 startingPos = transform.position;
        // Moves from wherever the oscillation left the boss back to (165, 0), which is also sin(0)
        // of the last-stand oscillation.
        Vector3 targetPos = new Vector3(165, 0);

        float t = 0;
        while (t < TURN_TIME)
        {
            transform.position = Vector3.Lerp(startingPos, targetPos, t / TURN_TIME);
            t += Time.deltaTime;
            yield return null;
        }

        // The collider is on during the move, so the boss can die first. In that case the last
        // stand is skipped.
        if (damageable.isDead)
            yield break;

        stage = Stage.LastStand;
         
        // Stage-three cannons are switched on in every mode except EASY.
        if(stage3Cannons != null && Session.getInstance().difficultyMode != Session.DIFFICULTY_MODE.EASY)
        {
            stage3Cannons.gameObject.SetActive(true);
        }

        stageTime = 0;
    }

	public void BossDeath(GameObject deadObject)
	{
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_1_DEAD);
        stage2Cannons.gameObject.SetActive(false);
        stage3Cannons.gameObject.SetActive(false);
        stage2Shields.gameObject.SetActive(false);

        lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
        { new ConversationManager.ConversationLine("oxelg_captain", "boss1", "space_level_1_boss_defeated",
        DialogBox.ActiveBgType.Dying),
        lEvents.GetRandomBossDefeatedLine()}, false), false);
        StartCoroutine(BossDeathProcess());
	}

    public IEnumerator BossDeathProcess()
    {
        // Setting Dead stops Update's movement and fighter spawns, but its HP-based explosions and
        // tint keep running.
        stage = Stage.Dead;
        bossColider.enabled = false;

        float t = 0;
        float lastExpl = 0;

        while (t < 2)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;

            // Shrinks from scale 1 to 0.7 over two seconds. At t = 1 the scale is 0.85.
            float lScale = 1f - t/2 * 0.3f;
            transform.localScale = new Vector3(lScale, lScale);

            if(lastExpl < 0.01f)
            {
                // Explosions every 0.25 s, with their size falling from 0.4 toward 0.2 as t
                // approaches 2.
                lastExpl = 0.25f;
                GameObject exp = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                
                lScale = t/2;
                exp.transform.localScale = new Vector3(0.4f - 0.2f * lScale, 0.4f - 0.2f * lScale);
            }

            yield return null;
        }

        GameObject finalExp = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());

        EffectDirector.activeDirector.camera.Shake(8, 1);

        if (bossDeathCallback != null)
            bossDeathCallback.Invoke();
        
        guardianShips.Clear();

        Destroy(gameObject);
    }
}
