/*
 * Runs a two-stage boss. In stage one, every eye Damageable must be destroyed while fighters spawn
 * on a timer. In stage two the pilot becomes hittable, the weapon set switches, fighters spawn
 * faster and the boss lunges forward at intervals. Init must run first to count the eyes, register
 * the death handlers and start the entry. Update calls GameStates every frame; it advances
 * curState when activeEyes reaches zero and uses spawnedFigher so each stage sets up its repeating
 * spawn only once. The pilot's death cancels the repeating calls and runs BossDeathProcess, which
 * sets DEAD, calls the level's callback and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpiderBoss : MonoBehaviour
{
    public enum BossState
    {
        STAGE1,
        STAGE2,
        DEAD,
    };

    public delegate void BossDeathCallback();

    private LevelEvents lEvents;
    private BossDeathCallback bossDeathCallback;
    private Damageable damageable;
    private SpriteRenderer sr;
    private Collider2D bossColider;

    public GameObject spiderEyes;
    public GameObject Stage1Weapons;
    public GameObject Stage2Weapons;
    public GameObject fighterPrefab;
    public Damageable[] eyes;
    public GameObject pilot;
    public GameObject[] legSparks;
    public Damageable mainDamageableForStats;
    public int activeEyes;
    bool spawnedFigher;
    public BossState curState;
    const float APPEAR_TIME = 2;

    public AudioClip spiderChargeClip;
    public AudioClip forwardChargeClip;

    public float SPIDER_CHARGE_INTERVAL = 8;
    public float SPIDER_CHARGE_TIME = 2;
    public float SPIDER_WAIT_TIME = 1;
    public float SPIDER_RETURN_TIME = 2;

    public float SPIDER_CHARGE_LENGTH = 300;

    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        activeEyes = eyes.Length;
        lEvents = _lEvents;
        curState = BossState.STAGE1;
        sr = GetComponent<SpriteRenderer>();
        StartCoroutine(Appear());
        bossDeathCallback = _bossDeathCallback;

        for (int i = 0; i < eyes.Length; i++)
        {
            eyes[i].Init();
            eyes[i].deathCallbacks.Add(SpiderEyeDeath);
        }

        Stage1Weapons.SetActive(true);
        Stage2Weapons.SetActive(false);

        pilot.GetComponent<Damageable>().Init();
        pilot.GetComponent<Damageable>().deathCallbacks.Add(SpiderBossDeath);
        // The pilot's collider starts off, so the pilot can only be hit after GameStates enables
        // it in stage two.
        pilot.GetComponent<Collider2D>().enabled = false;
    }

    public IEnumerator Appear()
    {

        Vector3 basePosition = new Vector3(450, 0, 0);
        Vector3 targetPosition = new Vector3(200, 0, 0);
        // The dialog opens before the slide from x = 450 to x = 200, which takes APPEAR_TIME
        // seconds.
        lEvents.db.Show("boss7", "oxelg_captain", "base_level_1_boss_appeared", null, false, 1, DialogBox.ActiveBgType.None, true);
        float t = 0;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(basePosition, targetPosition, t / APPEAR_TIME);
            yield return null;
        }
    }


    void SpiderEyeDeath(GameObject eye)
    {
        // Only an eye found in the array is hidden and counted. Each one spawns a fighter at once
        // and lowers activeEyes, which GameStates watches for zero.
        for (int i = 0; i < eyes.Length; i++)
        {
            if (eyes[i].gameObject == eye)
            {
                eye.SetActive(false);
                GameObject expl = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, eye.transform.position, UIUtil.RandomAngle());
                expl.transform.localScale = new Vector3(0.25f, 0.25f);
                SpawnFighers();
                activeEyes--;

            }
        }
    }

    void SpiderBossDeath(GameObject boss)
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_7_DEAD);
        CancelInvoke("SpawnFighers");
        CancelInvoke("Charge");
        lEvents.StartConversation(new ConversationManager.Converastion(new[]
        {
            new ConversationManager.ConversationLine("oxelg_captain", "boss7", "base_level_1_boss_destroyed", DialogBox.ActiveBgType.Dying),
            lEvents.GetRandomBossDefeatedLine()
        }), false);
        StartCoroutine(BossDeathProcess());
    }

    public IEnumerator BossDeathProcess()
    {
        curState = BossState.DEAD;

        foreach (UbhShotCtrl shooter in GetComponentsInChildren<UbhShotCtrl>())
        {
            shooter.enabled = false;
        }
        float t = 0;
        float lastExpl = 0;
        EffectDirector.activeDirector.camera.Shake(8, 2, true);
        // Over 6 s the boss shrinks from scale 1 to 0.8, with an explosion every 0.25 s sized from
        // 1 down to 0.8. The level callback runs before the final scale-4 explosion and
        // destruction.
        while (t < 6)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            float lScale = 1 - (t / 6) * 0.2f;
            transform.localScale = new Vector3(lScale, lScale);

            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                GameObject eff = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                lScale = t / 6;
                eff.transform.localScale = new Vector3(1 - 0.2f * lScale, 1 - 0.2f * lScale);
            }

            yield return null;
        }
        if (bossDeathCallback != null)
        {
            bossDeathCallback();
        }
        GameObject exp = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
        exp.transform.localScale = Vector3.one * 4;

        Destroy(gameObject);
    }


    void GameStates()
    {

        switch (curState)
        {
            case BossState.STAGE1:

                // Fighters start 5 s after stage one begins, then come every 4 s.
                if (!spawnedFigher)
                {
                    InvokeRepeating("SpawnFighers", 5, 4);
                    spawnedFigher = true;
                }

                // When the last eye falls, stage-one spawning stops and spawnedFigher is cleared
                // so stage two can set up its own faster timer. Charges start 3 s later and repeat
                // every SPIDER_CHARGE_INTERVAL seconds, using the value read at this moment.
                if (activeEyes == 0)
                {
                    CancelInvoke("SpawnFighers");
                    spawnedFigher = false;
                    curState = BossState.STAGE2;
                    InvokeRepeating("Charge", 3, SPIDER_CHARGE_INTERVAL);
                }
                break;

            case BossState.STAGE2:
                // These lines run on every stage-two frame; only the spawn timer is guarded.
                // Spawning starts after 5 s and repeats every 2 s.
                Stage1Weapons.SetActive(false);
                Stage2Weapons.SetActive(true);
                pilot.GetComponent<Collider2D>().enabled = true;
                if (!spawnedFigher)
                {
                    InvokeRepeating("SpawnFighers", 5, 2);
                    spawnedFigher = true;
                }

                break;

            case BossState.DEAD:
                // Runs on the frames between BossDeathProcess setting DEAD and destruction.
                // legSparks must hold at least eight entries.
                pilot.SetActive(false);
                CancelInvoke("SpawnFighers");
                Stage2Weapons.SetActive(false);
                for (int i = 0; i < 8; i++)
                {
                    legSparks[i].SetActive(false);
                }

                break;
        }

    }


    void SpawnFighers()
    {
        // Fighters enter at x = 430 at a random height within ±85, rotated 90°, and are registered
        // with the level manager after their targeting setup.
        GameObject enemy = IxnenexPoolManager.Create(fighterPrefab, new Vector3(430, Random.Range(-85f, 85f), 0), Quaternion.Euler(0, 0, 90));
        TargetingEnemy tar = enemy.GetComponent<TargetingEnemy>();
        tar.Init(-1f, 233.33333f, 140, MasterLevelManager.activeManager.playerShips);
        MasterLevelManager.InitSpawnedEnemy(enemy);
    }


    void Update()
    {
        GameStates();
    }


    /// <summary>
    /// Backs up 20 units in +x over 0.5 s, waits 1.5 s, then lunges SPIDER_CHARGE_LENGTH toward -x
    /// from there (280 left of the start with the defaults). It then waits and eases back to the
    /// start. The defaults total 0.5 + 1.5 + 2 + 1 + 2 = 7 s, within the 8 s charge interval.
    /// </summary>
    IEnumerator ForwardCharge()
    {
        Vector3 initialPos = transform.localPosition;
        Vector3 chargePos = transform.localPosition + new Vector3(20, 0, 0);

        MusicHandler.currentHandler.PlayAudio(spiderChargeClip, 1, 1, 1f, true, false);

        float t = 0;
        while (t < 0.5f)
        {
            t += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(initialPos, chargePos, Mathf.SmoothStep(0, 1, t / 0.5f));
            yield return null;
        }



        yield return new WaitForSeconds(1.5f);
        Vector3 finalPos = transform.localPosition - new Vector3(SPIDER_CHARGE_LENGTH, 0, 0);

        MusicHandler.currentHandler.PlayAudio(forwardChargeClip, 1, 1, 1f, true, false);

        t = 0;
        while (t < SPIDER_CHARGE_TIME)
        {
            t += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(chargePos, finalPos, Mathf.SmoothStep(0, 1, t / SPIDER_CHARGE_TIME));
            yield return null;
        }
        yield return new WaitForSeconds(SPIDER_WAIT_TIME);

        t = 0;
        while (t < SPIDER_RETURN_TIME)
        {
            t += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(finalPos, initialPos, Mathf.SmoothStep(0, 1, t / SPIDER_RETURN_TIME));
            yield return null;
        }
    }


    /// <summary>
    /// Called by name through InvokeRepeating; each call starts its own ForwardCharge.
    /// </summary>
    public void Charge()
    {
        StartCoroutine(ForwardCharge());
    }
}
