// Stand-in for Uni Bullet Hell: m_wayNum bullets m_betweenAngle apart around the target's direction, all at
// once; past the first line of ways each further line flies m_diffSpeed faster.
using UnityEngine;

public class UbhSpreadNwayLockOnShot : UbhLockOnShot
{
    public int m_wayNum = 5;
    public float m_betweenAngle = 10f;
    public float m_diffSpeed = 0.5f;

    public override void Shot()
    {
        AimTarget();
        for (int i = 0; i < m_bulletNum; i++)
        {
            int way = i % m_wayNum;
            float speed = m_bulletSpeed + m_diffSpeed * (i / m_wayNum);
            ShotBullet(m_angle + m_betweenAngle * (way - (m_wayNum - 1) / 2f), speed);
        }
    }
}
