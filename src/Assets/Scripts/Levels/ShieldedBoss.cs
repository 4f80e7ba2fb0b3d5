/*
 * Drives a boss that slides in and thrusts its shield forward again and again. If its health is
 * below 80 % when a thrust ends, it drops the shield, switches to its stage-two weapons and bobs
 * up and down. Init must be called first: it fills the two tractor-point lists, adjusts health,
 * starts the entry coroutine and registers BossDeath on the Damageable. Each frame, Update reads
 * the stage field to decide whether to time shield bashes, run the sine bob or spawn crates, and
 * adds smoke and a red tint based on the health percentage. On death the stage becomes Dead, which
 * stops those branches, and BossDeathProcess plays a shrinking explosion before calling the
 * level's callback and destroying the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShieldedBoss : MonoBehaviour
{
    public delegate void BossDeathCallback();
    public GameObject[] exhausts;
    public GameObject stage2weapons;
    public GameObject shield;
    public GameObject cratePrefab;

    public ParticleAttractorSpawner leftShieldPart;
    public ParticleAttractorSpawner rightShieldPart;

    public SpriteRenderer sr;

    private enum Stage
    {
        Appearance,
        ShieldBashing,
        AllOut,
        TakeBackgroundPosition,
        GuardshipCover,
        TakeCenterPosition,
        LastStand,
        Dead
    }

    private Stage stage = Stage.Appearance;

    private const float TURN_SPEED = 30;
    private const float MOVEMENT_SPEED = 50;

    [HideInInspector]
    public Damageable damageable;

    private LevelEvents lEvents;

    private List<GameObject> leftTractionPoints = new List<GameObject>(2);
    private List<GameObject> rightTractionPoints = new List<GameObject>(2);

    private float stageTime;

    public float CRATE_SPAWN_DELAY = 8;

    private BossDeathCallback bossDeathCallback;

    public float SHIELD_BASH_DELAY = 15;
    /// <summary>
    /// Counts down in Update only during ShieldBashing. Starting at 5 means the first bash fires 5
    /// s after the entry ends; later bashes come every SHIELD_BASH_DELAY seconds.
    /// </summary>
    private float lastShieldBash = 5;
    public float SHIELD_BASH_TIME = 0.75f;
    public float EXTENDED_SHIELD_WAIT_TIME = 3.0f;
    public float SHIELD_RETURN_TIME = 0.25f;

    /// <summary>
    /// Starts at 0, so the first pair of crates appears on the first frame of a crate-spawning
    /// stage.
    /// </summary>
    private float lastCrateSpawn;

    public AudioClip shieldChargeClip;
    public AudioClip shieldShot;


    public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
    {
        lEvents = _lEvents;
        stage = Stage.Appearance;

        int i = 0;
        GameObject traktionsRoot = transform.Find("TractorPoints").gameObject;
        // Children are taken in hierarchy order: the first two go to the right shield part and
        // every later one to the left.
        foreach (Transform t in traktionsRoot.transform)
        {
            if (i < 2)
            {
                rightTractionPoints.Add(t.gameObject);
            }
            else
            {
                leftTractionPoints.Add(t.gameObject);
            }
            i++;
        }


        StartCoroutine(Appear());

        damageable = GetComponent<Damageable>();
        damageable.Init();
        // Health changes come after damageable.Init(). With more than one player, the value passed
        // is half the hp at that point, which already includes any insane-mode change.
        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
        {
            damageable.AdjustHp(50);
        }
        if (Session.getInstance().currentPlayerAmount > 1)
        {
            damageable.AdjustHp((damageable.getHp() / 2));
        }

        sr = GetComponent<SpriteRenderer>();
        leftShieldPart.Init(ref leftTractionPoints);
        rightShieldPart.Init(ref rightTractionPoints);

        bossDeathCallback = _bossDeathCallback;

        // BossDeath is the only path into BossDeathProcess and so into the Dead stage.
        damageable.deathCallbacks.Add(BossDeath);
        guardShips = 0;
    }

    void Start()
    {
    }

    /// <summary>
    /// One bash pulls the shield 20 units down in local space over 0.5 s and waits 1.5 s. It then
    /// thrusts the shield 250 units up from there (230 above its start) over SHIELD_BASH_TIME,
    /// holds for EXTENDED_SHIELD_WAIT_TIME and eases back over SHIELD_RETURN_TIME. With the field
    /// defaults this lasts 0.5 + 1.5 + 0.75 + 3 + 0.25 = 6 s, shorter than the 15 s bash delay, so
    /// bashes do not overlap.
    /// </summary>
    IEnumerator ShieldBash()
    {

        Vector3 initialPos = shield.transform.localPosition;
        Vector3 chargePos = shield.transform.localPosition - new Vector3(0,20,0);

        MusicHandler.currentHandler.PlayAudio(shieldChargeClip);

        float t =  0;
        while (t < 0.5f)
        {
            t += Time.deltaTime;
            shield.transform.localPosition = Vector3.Lerp(initialPos, chargePos, Mathf.SmoothStep(0, 1, t / 0.5f));
            yield return null;
        }


        
        yield return new WaitForSeconds(1.5f);
        Vector3 finalPos = shield.transform.localPosition + new Vector3(0, 250, 0);

        MusicHandler.currentHandler.PlayAudio(shieldShot);

        t = 0;
        while (t < SHIELD_BASH_TIME)
        {
            t += Time.deltaTime;
            shield.transform.localPosition = Vector3.Lerp(chargePos, finalPos, Mathf.SmoothStep(0, 1, t / SHIELD_BASH_TIME));
            yield return null;
        }
        //active shield
        yield return new WaitForSeconds(EXTENDED_SHIELD_WAIT_TIME);
        //deactive shield

        t = 0;
        while (t < SHIELD_RETURN_TIME)
        {
            t += Time.deltaTime;
            shield.transform.localPosition = Vector3.Lerp(finalPos, initialPos, Mathf.SmoothStep(0, 1, t / SHIELD_RETURN_TIME));
            yield return null;
        }

        // Health is checked only here, once the shield is back. Below 80 % the shield parts are
        // hidden and the stage moves to AllOut, which ends the bash timer. Otherwise the stage
        // stays ShieldBashing and Update's countdown starts the next bash.
        if(damageable.getHpPercentage() < 0.8f){
            leftShieldPart.gameObject.SetActive(false);
            rightShieldPart.gameObject.SetActive(false);
            shield.gameObject.SetActive(false);
            //Initiate second stage
            stage = Stage.AllOut;
            //activate cannons...
            stage2weapons.gameObject.SetActive(true);
            // The weapons start at scale zero so UIUtil.Rescale grows them into view.
            stage2weapons.transform.localScale = Vector3.zero;
            StartCoroutine(UIUtil.Rescale(stage2weapons, Vector3.one));

        }else{
            Debug.Log("Hp Percentage:" + damageable.getHpPercentage());
            //Shield Bash again
        }

    }

    void Update()
    {
        if (stage == Stage.ShieldBashing)
        {
            lastShieldBash -= Time.deltaTime;
            if (lastShieldBash < 0)
            {
                lastShieldBash = SHIELD_BASH_DELAY;
                StartCoroutine(ShieldBash());
            }
        }
        else if (stage == Stage.AllOut)
        {
            // stageTime only advances in AllOut, so the bob starts at sin(0) = 0. The boss then
            // swings between y = -170 and y = 170 at x = 87.5, with a period of 2π ≈ 6.3 s.
            stageTime += Time.deltaTime;
            transform.position = new Vector3(87.5f, 0, 0) + new Vector3(0, (170) * Mathf.Sin(stageTime));

        }

        //summon crates

        if (stage == Stage.LastStand || stage == Stage.ShieldBashing || stage == Stage.TakeBackgroundPosition)
        {
            lastCrateSpawn -= Time.deltaTime;

            if (lastCrateSpawn <= 0)
            {
                // Each interval spawns two crates at x = 390, mirrored at y = 136 and y = -136.
                lastCrateSpawn = CRATE_SPAWN_DELAY;
                GameObject crate = IxnenexPoolManager.Create(cratePrefab, new Vector3(390, 136), Quaternion.Euler(0, 0, 0));
                crate = IxnenexPoolManager.Create(cratePrefab, new Vector3(390, -136), Quaternion.Euler(0, 0, 0));
            }
        }
        // Below 75 % health, smoke explosions appear within 24 units of the boss. The gap between
        // them is 1.5 × the health percentage with a floor of 0.25 s: 0.6 gives 0.9 s, and
        // anything under about 0.17 gives 0.25 s.
        if (damageable.getHpPercentage() < 0.75f)
        {
            lastExplosion -= Time.deltaTime;
            if (lastExplosion < 0.01f)
            {
                GameObject eff = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-24, 24), transform.position.y + Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
                float effScale = transform.localScale.x * Random.Range(0.1f, 0.15f);
                eff.transform.localScale = new Vector3(effScale, effScale);
                lastExplosion = Mathf.Max(1.5f * damageable.getHpPercentage(), 0.25f);
            }
        }
        // Below 50 % health, green and blue fall with health: at 25 % val is 0.5, and at 0 the
        // sprite is pure red.
        if (damageable.getHpPercentage() < 0.5F)
        {
            float val = (damageable.getHpPercentage() / 0.5f);
            sr.color = new Color(1, val, val, 1);
        }
    }


    /// <summary>
    /// Starts at 0, so the first smoke explosion appears on the first frame below 75 % health.
    /// </summary>
    float lastExplosion;
    const float APPEAR_TIME = 4;

    short guardShips;


    /// <summary>
    /// Turns the boss 90° and moves it linearly from x = 470 to x = 87.5 over APPEAR_TIME seconds.
    /// It then shows the dialog, pins the position and grows exhausts 0 and 1 to scale 0.4, so the
    /// array needs at least two entries. Entering ShieldBashing starts both the bash countdown and
    /// crate spawning.
    /// </summary>
    public IEnumerator Appear()
    {
        transform.rotation = Quaternion.Euler(0, 0, 90);

        Vector3 targetPosition = new Vector3(87.5f, 0, 0);
        Vector3 basePosition = new Vector3(470, 0, 0);

        //linear lerp
        float t = 0;
        while (t < APPEAR_TIME)
        {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(basePosition, targetPosition, t / APPEAR_TIME);
            yield return null;
        }

        lEvents.db.Show("boss6", "oxelg_captain", "ground_level_2_boss_appeared", null, false, 1, DialogBox.ActiveBgType.None, true);
        transform.position = targetPosition;

        StartCoroutine(UIUtil.Rescale(exhausts[0], Vector3.one * 0.4f, 0.25f));
        StartCoroutine(UIUtil.Rescale(exhausts[1], Vector3.one * 0.4f, 0.25f));

        stage = Stage.ShieldBashing;
    }

    public void BossDeath(GameObject deadObject)
    {
        AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_6_DEAD);
        lEvents.StartConversation(new ConversationManager.Converastion(new[]
        {
            new ConversationManager.ConversationLine("oxelg_captain", "boss6", "ground_level_boss_2_defeated", DialogBox.ActiveBgType.Dying),
            lEvents.GetRandomBossDefeatedLine()
        }), false);
        StartCoroutine(BossDeathProcess());
    }

    /// <summary>
    /// Setting Dead first stops bashing, bobbing and crate spawns in Update. Over 2 s the boss
    /// shrinks from scale 1 to 0.7, with an explosion every 0.25 s within 12 units, sized from 0.4
    /// down to 0.2. It ends with one full explosion, a camera shake, the level callback if one is
    /// set, and destruction.
    /// </summary>
    public IEnumerator BossDeathProcess()
    {
        stage = Stage.Dead;

        foreach (UbhShotCtrl shooter in GetComponentsInChildren<UbhShotCtrl>())
        {
            shooter.enabled = false;
        }
        float t = 0;
        float lastExpl = 0;
        while (t < 2)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            float lScale = 1 - (t / 2) * 0.3f;
            transform.localScale = new Vector3(lScale, lScale);

            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                GameObject eff = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                lScale = t / 2;
                eff.transform.localScale = new Vector3(0.4f - 0.2f * lScale, 0.4f - 0.2f * lScale);
            }

            yield return null;
        }

        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        EffectDirector.activeDirector.camera.Shake(8, 1, true);
        if (bossDeathCallback != null)
        {
            bossDeathCallback();
        }
        Destroy(gameObject);
    }
}
