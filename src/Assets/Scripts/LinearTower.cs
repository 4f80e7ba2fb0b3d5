/*
 * Turns the tower toward the target its child UbhLinearLockOnShot picks once in Start, and does
 * nothing while that target is null.
 */
using UnityEngine;

public class LinearTower : MonoBehaviour
{
    private UbhLinearLockOnShot lockShot;
    void Start()
    {
        lockShot = GetComponentInChildren<UbhLinearLockOnShot>();
        lockShot.AimTarget();
    }

    void Update()
    {
        if (lockShot.m_targetTransform != null)
        {
            Vector3 dif = (lockShot.m_targetTransform.position) - transform.position;
            // Subtracting 90 points the local up axis at the target; a target directly above gives
            // 0.
            float turnAngle = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg - 90;
            Quaternion newRotation = Quaternion.AngleAxis(turnAngle, Vector3.forward);
            transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, Time.deltaTime * 360);
        }
    }
}
