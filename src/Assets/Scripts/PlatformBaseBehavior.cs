/*
 * A platform with a turret child. One InitPlatform overload glides it from a start point to a
 * target point, and the other hands movement to a WaypointFollower on a Path. Its collider stays
 * off while the turret lives. When the turret dies, the collider turns on, a flame is attached and
 * the platform takes burn damage until it dies. Its death plays a 2-second explosion sequence and
 * returns it to the pool.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlatformBaseBehavior : MonoBehaviour
{
    private Collider2D platformCollider;

    private WaypointFollower activeWaypointMover;

    private float lifeTime;

    private float takePositionTime = 2f;

    private float lastBurnTime;

    private Vector3 startPos;

    private Vector3 targetPos;
    [HideInInspector]
    public Damageable platformHandler;

    private Damageable turret;

    private GameObject burningFlame;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (lifeTime < takePositionTime)
        {
            // SmoothStep eases the start and end of the glide; the snap below puts the last frame
            // exactly on targetPos, since lifeTime usually overshoots.
            transform.position = Vector3.Lerp(startPos, targetPos, Mathf.SmoothStep(0, 1, lifeTime / takePositionTime));
            lifeTime += Time.deltaTime;
            if (lifeTime > takePositionTime) { // IF WE GOT TO ACTIVE POSITION WE KEEP THE LOCATION ANYWAY
                transform.position = targetPos;
            }
        }

        // The collider also acts as the burn switch: BaseInit and PlatformDeathProcess turn it off
        // and OnTurretDeath turns it on, so a point of damage lands every 0.5 s only between
        // turret death and platform death.
        if (platformCollider.enabled)
        {
            lastBurnTime += Time.deltaTime;
            if (lastBurnTime > 0.5f)
            {
                lastBurnTime = 0f;
                platformHandler.TakeDamage(1f, true, true);
            }
        }
    }

    void OnTurretDeath(GameObject deadObject)
    {
        turret.gameObject.SetActive(false);
        platformCollider.enabled = true;
        GameObject burstFlame = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, turret.transform.position, UIUtil.RandomAngle());
        float explosionSize = UnityEngine.Random.Range(0.45f, 0.55f);
        burstFlame.transform.localScale = new Vector3(explosionSize, explosionSize);
        // The flame sits 5 units above the dead turret and is kept in burningFlame so OnDisable
        // can return it.
        burningFlame = IxnenexPoolManager.Create(EffectDirector.activeDirector.flamePrefab, turret.transform.position + new Vector3(0f,5f,0f), Quaternion.identity);
        burningFlame.GetComponent<BurningFlame>().Init(GetComponent<SpriteRenderer>());
    }

    public void InitPlatform(Path _path, float speed)
    {
        if (activeWaypointMover == null)
        {
            activeWaypointMover = GetComponent<WaypointFollower>();
        }
        // With takePositionTime at -1 and lifeTime at -0.9, the glide check in Update is false, so
        // only the WaypointFollower moves the platform.
        takePositionTime = -1f;
        lifeTime = takePositionTime + 0.1f;
        activeWaypointMover.Init(_path, speed, false);
        BaseInit(Vector3.one);
    }

    public void InitPlatform(float startx, float starty, float targetx, float targety, float _takePositionTime = 2f, float baseScale = 1f)
    {
        takePositionTime = _takePositionTime;
        targetPos = new Vector3(targetx, targety);
        lifeTime = 0f;
        startPos = new Vector3(startx, starty);
        transform.position = startPos;
        BaseInit(new Vector3(baseScale, baseScale));
    }

    private void BaseInit(Vector3 scale)
    {
        lastBurnTime = 0f;
        transform.localScale = scale;
        if (turret == null)
        {
            // Needs a direct child named PlatformTurret with a Damageable; without one this line
            // throws.
            turret = transform.Find("PlatformTurret").gameObject.GetComponent<Damageable>();
        }
        turret.gameObject.SetActive(true);
        turret.Init();
        turret.deathCallbacks.Add(OnTurretDeath);
        if (platformCollider == null) {
            Debug.Log("Checking platform collider");
            platformCollider = GetComponent<Collider2D>();
            Debug.Log(platformCollider);
        }
        // Starts with burning off, including when a pooled platform is reused.
        platformCollider.enabled = false;
        if (platformHandler == null)
        {
            platformHandler = GetComponent<Damageable>();
        }
        platformHandler.Init();
        platformHandler.deathCallbacks.Add(OnPlatformDeath);
    }

    public void OnPlatformDeath(GameObject deadObject)
    {
        StartCoroutine(PlatformDeathProcess());
    }

    public IEnumerator PlatformDeathProcess()
    {
        // Turning the collider off first stops the burn in Update. The platform shrinks from 1 to
        // 0.7 over 2 s, with explosions every 0.25 s going from 0.4 down to 0.2.
        platformCollider.enabled = false;
        float t = 0f;
        float lastExpl = 0f;
        while (t < 2f)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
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
        EffectDirector.activeDirector.camera.Shake(5f,0.5f,true);
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }

    private void OnDisable()
    {
        // Returns the flame spawned on turret death, so a reused platform starts without one.
        if (burningFlame != null)
        {
            IxnenexPoolManager.Return(burningFlame);
            burningFlame = null;
        }
    }
}
