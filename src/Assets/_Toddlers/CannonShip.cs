/*
 * A platform enemy with two child turrets. Init either tweens it from a start point to a target
 * and then sways it, or hands all movement to FollowerShip. The platform's collider stays disabled
 * until both turrets die; after that, Update burns the platform for 1 damage every 0.5 seconds.
 * When the platform dies, a coroutine shrinks it, spawns explosions, returns its flames and
 * returns the ship to the pool. Init must run before the first Update, because platformCollider is
 * only fetched there.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CannonShip : MonoBehaviour {

	Collider2D platformCollider;
	float takePositionTime = 2;
    float lifeTime;
    float lastBurnTime;

    FollowerShip fship;
    Vector3 startPos;
    Vector3 targetPos;
    Transform followedObject;

    [HideInInspector]
    public Damageable platformHandler;
    Damageable turretOne, turretTwo;
    short activeTurrets;

    public List<GameObject> flames = new List<GameObject>();
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // With a followed object set, this script leaves position alone and FollowerShip drives
        // the movement.
        if (followedObject == null)
        {
            if (lifeTime < takePositionTime)
            {
                // SmoothStep eases both ends of the tween. With takePositionTime 2 and lifeTime 1,
                // the ship sits exactly halfway between startPos and targetPos.
                transform.position = Vector3.Lerp(startPos, targetPos, Mathf.SmoothStep(0, 1, lifeTime / takePositionTime));
                lifeTime += Time.deltaTime;
                // lifeTime grows after the lerp, so the last lerp stays just short of 1. This snap
                // puts the ship exactly on the target.
                if (lifeTime > takePositionTime)
                {
                    transform.position = targetPos;
                    startPos = targetPos;
                }
            }
            else
            {
                lifeTime += Time.deltaTime;
                // lifeTime − takePositionTime starts near 0, so the side-to-side sway (amplitude
                // about 116.7 units, period 2π seconds) begins at the anchor. A small vertical bob
                // of 2 units runs at 4 rad/s on top of it.
                transform.position = targetPos + new Vector3((350 / 3f) * Mathf.Sin(lifeTime - takePositionTime),
                    (25 / 12.5f) * Mathf.Cos(lifeTime * 4), 0);
            }
        }

		// The collider is enabled only after both turrets are dead. From then on the platform
		// takes 1 damage per 0.5 seconds, about 2 hp per second.
		if (platformCollider.enabled) {
			lastBurnTime += Time.deltaTime;
            if (lastBurnTime > 0.5f)
            {
                lastBurnTime = 0;
                this.platformHandler.TakeDamage(1);
            }
		}
	}

    void OnTurretDeath(GameObject deadObject)
    {
        // The count starts at 2 from Init. When it reaches 0 the platform becomes hittable.
        activeTurrets--;
        deadObject.gameObject.SetActive(false);
        if (activeTurrets == 0)
            platformCollider.enabled = true;

        GameObject explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab,
            deadObject.transform.position, UIUtil.RandomAngle());
        float scale = UnityEngine.Random.Range(0.45f, 0.55f);
        explosion.transform.localScale = new Vector3(scale, scale);

        GameObject flame = IxnenexPoolManager.Create(EffectDirector.activeDirector.flamePrefab, 
            deadObject.transform.position + new Vector3(0, 5), Quaternion.identity);
        // Each flame is tracked in flames so that PlatformDeathProcess can return it to the pool.
        flame.GetComponent<BurningFlame>().Init(GetComponent<SpriteRenderer>());
        flames.Add(flame);
    }

    /// <summary>
    /// The ref parameter fills the cached turret field on the first call. Init clears old
    /// subscribers before OnTurretDeath is added, so reuse from the pool does not register it
    /// twice.
    /// </summary>
    void ActivateTurret(string tName, ref Damageable activeObj)
    {
        if (activeObj == null)
            activeObj = transform.Find(tName).gameObject.GetComponent<Damageable>();
        activeObj.gameObject.SetActive(true);
        activeObj.Init();
        activeObj.deathCallbacks.Add(this.OnTurretDeath);
    }

    /// <summary>
    /// Passing null for _followedObject makes the ship move itself: a tween of _takePositionTime
    /// seconds, then the sway.
    /// </summary>
    public void Init(float startx, float starty, float targetx, float targety, Transform _followedObject, float _takePositionTime = 2)
    {
        if (fship == null)
            fship = GetComponent<FollowerShip>();

        followedObject = _followedObject;
        if (followedObject == null)
            fship.enabled = false;
        else
        {
            fship.enabled = true;
            fship.RegisterTarget(followedObject, followedObject);
        }

        startPos = new Vector3(startx, starty, 0);
        targetPos = new Vector3(targetx, targety, 0);
        lifeTime = 0;

        lastBurnTime = 0;
        takePositionTime = _takePositionTime;

        transform.localScale = Vector3.one;
        // This count must match the number of ActivateTurret calls below.
        this.activeTurrets = 2;

        flames.Clear();

        //set turrets active, clear (if any) subscribers, register as a subscriber
        ActivateTurret("PlatformTurret1", ref turretOne);
        ActivateTurret("PlatformTurret2", ref turretTwo);

        if (platformCollider == null)
            platformCollider = this.GetComponent<Collider2D>();
        // The collider starts disabled, so the platform can't be hit while its turrets are alive.
        platformCollider.enabled = false;

        if (platformHandler == null)
            platformHandler = this.GetComponent<Damageable>();

        platformHandler.Init();     //clean the unit's handler
        platformHandler.deathCallbacks.Add(this.OnPlatformDeath);
    }

    public void OnPlatformDeath(GameObject deadObject)
    {
        StartCoroutine(PlatformDeathProcess());
    }

    public IEnumerator PlatformDeathProcess()
    {
        // Disabling the collider first stops the burn ticks in Update and blocks further hits
        // during the animation.
        platformCollider.enabled = false;

        float t = 0;
        float duration = 2;
        float lastExpl = 0;

        while (t < duration)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;

            // Over two seconds, scale drops from 1 to 0.7 while explosions spawn about every 0.25
            // seconds.
            float lScale = 1 - ((t / duration) * 0.3f);
            transform.localScale = new Vector3(lScale, lScale);

            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                GameObject effect = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, 
                    new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                lScale = t / duration;
                effect.transform.localScale = new Vector3(0.4f - (0.2f * lScale), 0.4f - (0.2f * lScale));
            }

            yield return null;
        }

        EffectDirector.activeDirector.camera.Shake(8, 0.5f, true);
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab,
            transform.position, UIUtil.RandomAngle());

        // The flames are pooled objects of their own, so each one is returned before the ship
        // itself.
        for (int i = 0; i < flames.Count; i++)
        {
            IxnenexPoolManager.Return(flames[i]);
        }

        IxnenexPoolManager.Return(this.gameObject);
    }
}
