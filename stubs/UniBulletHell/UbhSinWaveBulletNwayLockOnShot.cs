// Stand-in for Uni Bullet Hell: lines of m_wayNum bullets m_betweenAngle apart around the target's direction,
// m_nextLineDelay apart, each bullet waving sideways (m_waveSpeed radians a second, m_waveRangeSize wide).
using System.Collections;
using UnityEngine;

public class UbhSinWaveBulletNwayLockOnShot : UbhLockOnShot
{
    public int m_wayNum = 5;
    public float m_betweenAngle = 10f;
    public float m_nextLineDelay = 0.1f;
    public float m_waveSpeed = 10f;
    public float m_waveRangeSize = 10f;

    public override void Shot()
    {
        AimTarget();
        StartCoroutine(ShotCoroutine());
    }

    private IEnumerator ShotCoroutine()
    {
        for (int i = 0; i < m_bulletNum; i++)
        {
            int way = i % m_wayNum;
            if (i > 0 && way == 0)
            {
                yield return new WaitForSeconds(m_nextLineDelay);
                if (m_aiming)
                {
                    AimTarget();
                }
            }
            ShotBullet(m_angle + m_betweenAngle * (way - (m_wayNum - 1) / 2f), m_bulletSpeed, m_waveSpeed, m_waveRangeSize);
        }
    }
}
