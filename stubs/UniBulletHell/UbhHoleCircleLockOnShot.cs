// Stand-in for Uni Bullet Hell: m_bulletNum bullets evenly round a circle, leaving out a hole m_holeSize
// degrees wide centred on the target's direction.
using UnityEngine;

public class UbhHoleCircleLockOnShot : UbhLockOnShot
{
    public float m_holeSize = 20f;

    public override void Shot()
    {
        AimTarget();
        float shift = 360f / m_bulletNum;
        for (int i = 0; i < m_bulletNum; i++)
        {
            float fromHole = Mathf.Min(shift * i, 360f - shift * i);
            if (fromHole <= m_holeSize / 2f)
            {
                continue;
            }
            ShotBullet(m_angle + shift * i, m_bulletSpeed);
        }
    }
}
