// Stand-in for Uni Bullet Hell: what every shot has, its bullet prefab, count and speed, and the firing of one
// bullet through the pool. A shot on a weapon that carries a WeaponRegistrator fires for that weapon's player
// and owner; other shots are the enemies' (player -1).
using UBlockhead;
using UnityEngine;

public abstract class UbhBaseShot : MonoBehaviour
{
    public GameObject m_bulletPrefab;
    public int m_bulletNum = 10;
    public float m_bulletSpeed = 2f;
    public float m_accelerationSpeed = 0f;

    public abstract void Shot();

    protected UbhBullet ShotBullet(float angle, float speed, float waveSpeed = 0f, float waveRangeSize = 0f)
    {
        if (m_bulletPrefab == null)
        {
            return null;
        }
        UbhBullet bullet = UbhObjectPool.instance.GetBullet(m_bulletPrefab, transform.position, Quaternion.Euler(0f, 0f, angle));
        if (bullet == null)
        {
            return null;
        }
        bullet.p_playerNum = -1;
        bullet.p_allyType = BulletAllyType.None;
        SetOwner(bullet);
        bullet.Shot(angle, speed, m_accelerationSpeed, waveSpeed, waveRangeSize);
        return bullet;
    }

    /// <summary>The weapon's playerNum and ownerType, from the nearest WeaponRegistrator up the hierarchy.</summary>
    private void SetOwner(UbhBullet bullet)
    {
        WeaponRegistrator weapon = GetComponentInParent<WeaponRegistrator>();
        if (weapon != null)
        {
            bullet.p_playerNum = weapon.playerNum;
            bullet.p_allyType = (BulletAllyType)weapon.ownerType;
        }
    }

    /// <summary>The angle (0 = up, counter-clockwise, in degrees) from this shot to a point.</summary>
    protected float AngleTo(Vector3 target)
    {
        Vector3 d = target - transform.position;
        float angle = -Mathf.Atan2(d.x, d.y) * Mathf.Rad2Deg;
        return angle < 0f ? angle + 360f : angle;
    }
}
