/*
 * Handles a damaging projectile from spawn to removal: OnEnable resets per-spawn state so pooled
 * reuse starts fresh and links a parent UbhBullet if none is set, trigger contacts or an expired
 * lifetime both end in deleteThis, and deleteThis hands the object back to whichever pool owns it.
 * getDamage scales base damage by the owner's session modifiers, while HitTarget fires
 * hitTargetCallback for the first hit of each spawn and feeds the owner's special gauge when they
 * hold the matching pickup.
 */
using UnityEngine;
using UBlockhead;

public class DamagingBullet : MonoBehaviour
{

    public delegate void OnDamage(Collider2D collision);

    /// <summary>
    /// Invoked on every trigger contact before the deletion check, including contacts that do not
    /// remove the bullet.
    /// </summary>
    public OnDamage collisionCallback = null;

    public UbhBullet currentBullet; // set in the editor if using a bulletdispenser

    /// <summary>
    /// Countdown copied from lifeTime on each enable; only consumed while lifeTime is positive.
    /// </summary>
    private float remainingLifetime;
    public delegate void HitTargetCallback(int playerNum, Damageable target);

    public HitTargetCallback hitTargetCallback;

    /// <summary>
    /// Makes OnTriggerEnter2D ignore further contacts once the bullet has been released.
    /// </summary>
    private bool deleted;
    public float damage = 2.0f;
    /// <summary>
    /// Negative means the bullet ends on its first non-"Bullet" contact, positive means it expires
    /// after this many seconds and passes through targets, zero means neither path removes it.
    /// </summary>
    public float lifeTime = -1.0f;
    public GameObject impactPrefab;
    [HideInInspector]
    public bool used;

    public Damageable damageable;

    void Start()
    {
    }

    void OnEnable() { 
        if(damageable != null)
        {
            damageable.Init();
            // A bullet that can itself be shot down routes its death to OnBulletDestroyed.
            damageable.deathCallbacks.Add(new Damageable.OnDeath(OnBulletDestroyed));
        }
        remainingLifetime = lifeTime;
        deleted = false;
        used = false;
        // Fallback for bullets whose UbhBullet sits on the parent object.
        if(currentBullet == null && transform.parent != null)
        {
            currentBullet = transform.parent.GetComponent<UbhBullet>();
        }
    }

    public void OnBulletDestroyed(GameObject deadObject)
    {
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, Quaternion.identity);
        Debug.Log("Bullet destroyed");
        deleteThis();
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (deleted)
        {
            return;
        }
        if (collisionCallback != null)
        {
            collisionCallback(collider);
        }
        // Contacts with other bullets are ignored here, and only untimed bullets are consumed on
        // impact.
        if (collider.gameObject.tag != "Bullet" && lifeTime < 0f)
        {
            if(impactPrefab != null)
            {
                IxnenexPoolManager.Create(impactPrefab, transform.position, transform.rotation);
            }
            deleteThis();
        }
    }

    public float getDamage()
    {
        // The index range check guards the session lookup; e.g. damage 2 with a modifier of 1.5
        // returns 3, while an unowned bullet returns plain damage.
        if (currentBullet != null && currentBullet.p_playerNum > -1 && currentBullet.p_playerNum < Session.MAX_PLAYER_AMOUNT)
        {
            return this.damage * Session.getInstance().getDamageModifiers(currentBullet.p_playerNum, (AllyDescriptor.AType)currentBullet.p_allyType);
        }
        return this.damage;
    }

    public void HitTarget(Damageable target)
    {
        if (!used && target != null && hitTargetCallback != null && currentBullet != null)
        {
            hitTargetCallback(currentBullet.p_playerNum, target);
            used = true;
        }
        // Gauge fill applies only to player-owned bullets and on every hit, not just the first one
        // that fires the callback.
        if (currentBullet != null && currentBullet.p_playerNum > -1 && currentBullet.p_playerNum < Session.MAX_PLAYER_AMOUNT && currentBullet.p_allyType == UBlockhead.BulletAllyType.Player)
        {
            Session session = Session.getInstance();
            if (session.players[currentBullet.p_playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.SPECIAL_GAUGE_FILL_ON_HITS))
            {
                MasterLevelManager.activeManager.specialCharges[currentBullet.p_playerNum] += 0.2f;
            }
        }

    }

    // Update is called once per frame
    public void Update()
    {
        if (lifeTime > 0f)
        {
            remainingLifetime -= Time.deltaTime;
            if (remainingLifetime < 0f)
            {
                deleteThis();
            }
        }
    }

    public void deleteThis()
    {
        // An active UbhBullet is released to its own pool; otherwise this object goes back to
        // IxnenexPoolManager.
        if(currentBullet != null && currentBullet.isActive)
        {
            UbhObjectPool.instance.ReleaseBullet(currentBullet, false);
        }
        else
        {
            IxnenexPoolManager.Return(this.gameObject);
            this.gameObject.SetActive(false);

            Debug.Log("Current Bullet == null" + this.gameObject.name);
        }
        this.gameObject.SetActive(false);
        deleted = true;
    }
}
