// Stand-in for Uni Bullet Hell: the bullets' pool. Hands out a released clone of a bullet prefab, or a new one,
// and takes bullets back. turnedOn (added by the project) false stops it handing out bullets.
using System.Collections.Generic;
using UnityEngine;

public class UbhObjectPool : UbhSingletonMonoBehavior<UbhObjectPool>
{
    public bool turnedOn = true;

    private readonly Dictionary<int, List<UbhBullet>> m_pooledBullets = new Dictionary<int, List<UbhBullet>>();

    public UbhBullet GetBullet(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (!turnedOn || prefab == null)
        {
            return null;
        }
        int key = prefab.GetInstanceID();
        if (!m_pooledBullets.TryGetValue(key, out List<UbhBullet> pool))
        {
            pool = new List<UbhBullet>();
            m_pooledBullets.Add(key, pool);
        }
        pool.RemoveAll(b => b == null);
        UbhBullet bullet = pool.Find(b => !b.isActive && !b.gameObject.activeSelf);
        if (bullet != null)
        {
            bullet.transform.position = position;
            bullet.transform.rotation = rotation;
            bullet.gameObject.SetActive(true);
            return bullet;
        }
        GameObject go = Instantiate(prefab, position, rotation, transform);
        bullet = go.GetComponent<UbhBullet>();
        if (bullet == null)
        {
            bullet = go.AddComponent<UbhBullet>();
        }
        pool.Add(bullet);
        return bullet;
    }

    public void ReleaseBullet(UbhBullet bullet, bool destroy = false)
    {
        if (bullet == null)
        {
            return;
        }
        bullet.OnFinishedShot();
        if (destroy)
        {
            Destroy(bullet.gameObject);
        }
        else
        {
            bullet.gameObject.SetActive(false);
        }
    }
}
