/*
 * Ship weapon that, on each reloaded GunFire, casts a 2D ray 500 units along its up axis against
 * the enemy, obstacle and destructible-bullet layers. If the hit object has a Damageable, it
 * spawns a pooled damaging explosion carrying the scaled damage, plus a visual explosion. The line
 * effect is drawn to the hit point, or with only the origin on a miss. Registration and reload
 * handling match the other ship weapons.
 */
using UnityEngine;

/// <summary>
/// Can only work in the X/Y plane, doing a normal raycast.
/// </summary>
public class HitscanGun : WeaponRegistrator
{
    public float damage;
    public int BULLETS_PER_SHOT = 1;
    public float reloadTime = 0.25f;
    private float lastShot;
    /// <summary>
    /// Built from four layer names on each enable, so it is ready before GunFire can be registered
    /// and called.
    /// </summary>
    private int layerMask;

    public WeaponEffect2DBase weaponEffect;

    public GameObject damagingExplosionPrefab;
    public MuzzleFlash muzzleFlash;

    void Start()
    {

    }

    void Update()
    {

    }

    private void FixedUpdate()
    {
        if (lastShot > 0)
        {
            lastShot -= Time.deltaTime;
            if(lastShot <= 0)
            {
                OnReload();
            }
        }
    }

    public void OnEnable()
    {
        base.OnEnable();
        OnShipControlsSet();
        layerMask = LayerMask.GetMask(new string[] { "ShipsEnemy", "GroundEnemy", "NeutralObstacles", "DestructibleEnemyBullets" });
    }

    public void OnDisable()
    {
        if (activeShipControls != null)
        {
            activeShipControls.RemoveFiringWeapon(GunFire);
        }
    }

    public override void OnShipControlsSet()
    {
        if (activeShipControls != null)
        {
            activeShipControls.AddFiringWeapon(GunFire);
        }
    }

    public void GunFire()
    {
        if (lastShot <= 0 && transform != null)
        {
            // With a reload modifier of 1 this is 0.25 s between shots.
            lastShot = reloadTime * GetReloadModifier();

            var ray = Physics2D.Raycast(transform.position, transform.up, 500, layerMask);
            if (ray.collider != null)
            {
                var damageable = ray.collider.gameObject.GetComponent<Damageable>();
                if (damageable != null)
                {
                    // Both explosions spawn at the hit object's transform position, not at
                    // ray.point.
                    var expl = IxnenexPoolManager.Create(damagingExplosionPrefab, ray.collider.transform.position, UIUtil.RandomAngle()).GetComponent<DamagingBullet>();
                    // Damage is scaled by the session's modifier for this player and owner type:
                    // 10 with a 1.5 modifier becomes 15.
                    expl.damage = damage * Session.getInstance().getDamageModifiers(playerNum, ownerType);
                    IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, ray.collider.transform.position, UIUtil.RandomAngle());
                }
                else
                {
                    Debug.Log("Collider object was not found..." + ray.collider.gameObject.name);
                }

                weaponEffect.PlayEffect(gameObject.transform.position, ray.point);
            }
            else
            {
                // On a miss the effect gets only the origin.
                weaponEffect.PlayEffect(gameObject.transform.position);
            }

            OnShot();



            // The muzzle flash is optional.
            if (muzzleFlash != null)
            {
                muzzleFlash.OnShot();
            }
        }
    }
}
