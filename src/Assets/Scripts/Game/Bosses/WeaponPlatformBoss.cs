/*
 * Runs a boss built from destructible platforms, bridges and a main tower. Init scales the parts'
 * hit points, hooks their death callbacks, hides both turret rows and starts Appear, which slides
 * the boss in and then hands over to the Update state machine: move left, wait, then grow the row
 * 2 and row 3 turrets. Each platform or bridge death lowers the shared uiDamageable by one and
 * kills the parts listed as depending on it. Only the main tower's death ends the fight, through
 * BossDeath and then BossDeathProcess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponPlatformBoss : MonoBehaviour
{
    public Damageable[] platforms;
    public Damageable[] bridges;
    /// <summary>
    /// Pairs of parts: when dependsOn dies, HandleObjectDeath deals the dependant twice its current
    /// hp.
    /// </summary>
    public DependencyStruct[] dependencies;
    public Damageable mainTower;
    public GameObject[] row2Turrets, row3Turrets;
    /// <summary>
    /// Damageable on this object that tracks the parts. Init raises it by AdjustHp(1) once, plus
    /// once per platform and bridge, and each HandleObjectDeath takes 1 off it.
    /// </summary>
    private Damageable uiDamageable;
    private Stage stage;
    public float MOVEMENT_SPEED = 25f;
    /// <summary>
    /// Timer for the STATIC and TURRET_2_APPEARED stages.
    /// </summary>
    public float stageTime;
    /// <summary>
    /// Total time since the first Update, used only as the phase of the wobble below.
    /// </summary>
    private float lifeTime;
    private const float APPEAR_TIME = 3f;
    private const float TURRET_APPEAR_TIME = 1f;

    public delegate void BossDeathCallback();
    private BossDeathCallback bossDeathCallback;
    
    private LevelEvents lEvents;

    private Vector3 targetPosition;

    private void Start()
    {
    }
    
    /// <summary>
    /// The stage starts at APPEARING, the enum's first value, and no case handles it. Nothing moves
    /// here until Appear switches to MOVEMENT.
    /// </summary>
    private void Update()
    {
        switch (stage)
        {
            case Stage.MOVEMENT:
                // Slides left at MOVEMENT_SPEED units per second. From x = 220 at 25 per second,
                // it reaches 0 after 8.8 s.
                transform.position -= new Vector3(Time.deltaTime * MOVEMENT_SPEED, 0, 0);
                if (transform.position.x <= 0)
                {
                    stage = Stage.STATIC;
                }
                break;
            case Stage.STATIC:
                stageTime += Time.deltaTime;
                if (stageTime > 5f)
                {
                    stageTime = 0;
                    // stageTime was reset just above, so the row 3 turrets come 10 s after row 2.
                    // TURRET_3_APPEARED has no case, so it is the last timed stage.
                    stage = Stage.TURRET_2_APPEARED;
                    StartCoroutine(appearTurrets(row2Turrets));
                }
                break;
            case Stage.TURRET_2_APPEARED:
                stageTime += Time.deltaTime;
                if (stageTime > 10f)
                {
                    stage = Stage.TURRET_3_APPEARED;
                    StartCoroutine(appearTurrets(row3Turrets));
                }
                break;
        }

        lifeTime += Time.deltaTime;
        // Relies on the enum order, so STATIC, both turret stages and DEAD all wobble. Moving by
        // 5·dt·sin(20·lifeTime) per frame adds up to a diagonal swing of about ±0.25 units (5/20).
        if (stage > Stage.MOVEMENT)
        {
            var val = 5 * Time.deltaTime * Mathf.Sin(20 * lifeTime);
            transform.position += new Vector3(val, val, 0);
        }

    }

    /// <summary>
    /// Activates the given turrets at zero scale, then eases them up to unit scale over
    /// TURRET_APPEAR_TIME. SmoothStep clamps, so the last frame lands exactly on Vector3.one.
    /// </summary>
    IEnumerator appearTurrets(GameObject[] turretList)
    {
        float t = 0;

        for (int i = 0; i < turretList.Length; ++i)
        {
            turretList[i].gameObject.SetActive(true);
            turretList[i].transform.localScale = Vector3.zero;
        }

        while (t < TURRET_APPEAR_TIME)
        {
            t += Time.deltaTime;

            for (int i = 0; i < turretList.Length; ++i)
            {
                turretList[i].transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(0, 1, t / TURRET_APPEAR_TIME));
            }
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Must be called once before the fight. Appear reads lEvents after three seconds, and the hp
    /// and callback setup is only done here.
    /// </summary>
    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        uiDamageable = GetComponent<Damageable>();
        uiDamageable.AdjustHp(1);
        lEvents = _lEvents;
        StartCoroutine(Appear());

        mainTower.Init();

        for (int i = 0; i < platforms.Length; ++i)
        {
            platforms[i].Init();
            platforms[i].deathCallbacks.Add(new Damageable.OnDeath(HandleObjectDeath));
            uiDamageable.AdjustHp(1);
            // The multiplayer check comes after the insane bonus, so the half-hp increase is taken
            // from the already-raised hp.
            if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
            {
                platforms[i].AdjustHp(20);
            }
            if (Session.getInstance().currentPlayerAmount > 1)
            {
                platforms[i].AdjustHp(platforms[i].getHp() / 2);
            }
        }

        for (int i = 0; i < bridges.Length; ++i)
        {
            bridges[i].Init();
            bridges[i].deathCallbacks.Add(new Damageable.OnDeath(HandleObjectDeath));
            uiDamageable.AdjustHp(1);
            if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
            {
                bridges[i].AdjustHp(15);
            }
            if (Session.getInstance().currentPlayerAmount > 1)
            {
                bridges[i].AdjustHp(bridges[i].getHp() / 2);
            }
        }
        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
        {
            mainTower.AdjustHp(100);
        }
        if (Session.getInstance().currentPlayerAmount > 1)
        {
            mainTower.AdjustHp(mainTower.getHp() / 2);
        }

        // The turrets stay hidden until the STATIC and TURRET_2_APPEARED timers bring them in
        // through appearTurrets.
        for (int i = 0; i < row2Turrets.Length; ++i)
        {
            row2Turrets[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < row3Turrets.Length; ++i)
        {
            row3Turrets[i].gameObject.SetActive(false);
        }

        bossDeathCallback = _bossDeathCallback;
        // Only the tower is wired to BossDeath. Platforms and bridges go to HandleObjectDeath
        // instead.
        mainTower.deathCallbacks.Add(new Damageable.OnDeath(BossDeath));
    }

    /// <summary>
    /// Records the achievement and starts a two-line conversation: a fixed boss line, then a random
    /// defeat line. After that it runs the death sequence.
    /// </summary>
    public void BossDeath(GameObject deadObject)
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_3_DEAD);
        lEvents.StartConversation(new ConversationManager.Converastion(
            new ConversationManager.ConversationLine[]
            {
                new ConversationManager.ConversationLine("boss3", "boss3", "sky_level_1_boss_defeated", DialogBox.ActiveBgType.Dying),
                lEvents.GetRandomBossDefeatedLine()
            }
            ), false);

        StartCoroutine(BossDeathProcess());
    }

    /// <summary>
    /// Over 2 s the boss shrinks from scale 1 to 0.7, and an explosion spawns about every 0.25 s.
    /// After that comes a final explosion, a camera shake and the death callback, and then the
    /// remaining parts and the tower are destroyed.
    /// </summary>
    public IEnumerator BossDeathProcess()
    {
        // DEAD has no case in Update, so movement stops, but the wobble keeps running because DEAD
        // comes after MOVEMENT.
        stage = Stage.DEAD;

        float t = 0;
        float lastExpl = 0;
        while (t < 2)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;

            // For example, at t = 1 the scale is 1 − 0.15 = 0.85.
            var lScale = 1f - (t / 2 * 0.3f);
            transform.localScale = new Vector3(lScale, lScale);
            // lastExpl starts at 0, so the first explosion comes on the first frame.
            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;

                // The integer overload of Random.Range is used, so the offsets run from −12 to 11.
                var explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y+ UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                lScale = (t / 2);
                // Explosion size falls from 0.4 at the start to 0.2 at t = 2.
                explosion.transform.localScale = new Vector3(0.4f - 0.2f * lScale, 0.4f - 0.2f * lScale);
            }

            yield return null;
        }

        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());

        EffectDirector.activeDirector.camera.Shake(8, 1f, true);
        if (bossDeathCallback != null)
        {
            bossDeathCallback();
        }
        for (int i = 0; i < platforms.Length; ++i)
        {
            // Every part still active and alive gets twice its current hp as damage, the same
            // lethal amount used for dependants.
            if (platforms[i].isActiveAndEnabled && platforms[i].isDead == false)
            {
                platforms[i].TakeDamage(platforms[i].getHp() * 2, true, true);
            }
        }
        for (int i = 0; i < bridges.Length; ++i)
        {
            if (bridges[i].isActiveAndEnabled && bridges[i].isDead == false)
            {
                bridges[i].TakeDamage(bridges[i].getHp() * 2, true, true);
            }
        }
        Destroy(mainTower.gameObject);
    }

    /// <summary>
    /// Eases the boss from (−600, 0) to (220, 0) over APPEAR_TIME. At t = 1.5 s, SmoothStep(0.5) is
    /// 0.5, so x = −190. Then it shows the arrival line, snaps to the target and starts MOVEMENT.
    /// </summary>
    public IEnumerator Appear()
    {
        targetPosition = new Vector3(220, 0);
        Vector3 basePosition = new Vector3(-600, 0);
        float t = 0;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;

            transform.position = Vector3.Lerp(basePosition, targetPosition, Mathf.SmoothStep(0, 1, t / APPEAR_TIME));
            yield return null;
        }
        lEvents.db.Show("boss3", "oxelg_captain", "sky_level_1_weapon_platform_appeared");
        transform.position = targetPosition;
        stage = Stage.MOVEMENT;
    }

    /// <summary>
    /// Death callback for platforms and bridges. It spawns an explosion, takes one point off
    /// uiDamageable, kills every dependant whose dependsOn is the dead object, and then deactivates
    /// that object.
    /// </summary>
    public void HandleObjectDeath(GameObject deadObject)
    {
        EffectDirector.activeDirector.CreateExplosion(deadObject.transform.position, UIUtil.RandomAngle());

        uiDamageable.TakeDamage(1, true, true);
        for (int i = 0; i < dependencies.Length; ++i)
        {
            if (dependencies[i].dependsOn.gameObject == deadObject)
            {
                dependencies[i].dependant.TakeDamage(dependencies[i].dependant.getHp() * 2, true, true);
            }
        }

        deadObject.SetActive(false);
    }
    /// <summary>
    /// Serializable so the dependency pairs can be filled in from the inspector.
    /// </summary>
    [Serializable]
    public struct DependencyStruct
    {
        public Damageable dependant;
        public Damageable dependsOn;
    }

    /// <summary>
    /// The declaration order matters for the stage &gt; MOVEMENT comparison in Update.
    /// </summary>
    enum Stage
    {
        APPEARING,
        MOVEMENT,
        STATIC,
        TURRET_2_APPEARED,
        TURRET_3_APPEARED,
        DEAD,
    }
}
