// Stand-in for Uni Bullet Hell: bullets one after another in a line at the target, m_betweenDelay apart;
// with m_aiming each bullet re-aims.
using System.Collections;
using UnityEngine;

public class UbhLinearLockOnShot : UbhLockOnShot
{
    public float m_betweenDelay = 0.1f;

    public override void Shot()
    {
        AimTarget();
        StartCoroutine(ShotCoroutine());
    }

    private IEnumerator ShotCoroutine()
    {
        for (int i = 0; i < m_bulletNum; i++)
        {
            if (i > 0)
            {
                yield return new WaitForSeconds(m_betweenDelay);
                if (m_aiming)
                {
                    AimTarget();
                }
            }
            ShotBullet(m_angle, m_bulletSpeed);
        }
    }
}
