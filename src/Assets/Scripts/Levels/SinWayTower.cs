/*
 * Aims the child lock-on shot once, then each frame turns the tower so its local up axis faces
 * that shot's target.
 */
using UnityEngine;

public class SinWayTower : MonoBehaviour
{
    private UbhSinWaveBulletNwayLockOnShot lockShot;

    void Start()
    {
        lockShot = GetComponentInChildren<UbhSinWaveBulletNwayLockOnShot>();
        lockShot.AimTarget();
    }

    void Update()
    {
        if (lockShot.m_targetTransform != null)
        {
            Vector3 delta = lockShot.m_targetTransform.position - transform.position;
            // Subtracting 90° turns the +x-based angle into one for +y. A factor of deltaTime ×
            // 360 makes the turn effectively immediate.
            float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg - 90;
            Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
            transform.rotation = Quaternion.Slerp(transform.rotation, q, Time.deltaTime * 360);
        }
    }
}
