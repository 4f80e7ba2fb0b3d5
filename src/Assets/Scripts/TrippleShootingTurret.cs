/*
 * Rotates the turret each frame toward its lock-on shot's target, after asking the shot to aim
 * once on Start. It does nothing while there is no target.
 */
using UnityEngine;

public class TrippleShootingTurret : MonoBehaviour
{
    UbhSpreadNwayLockOnShot lockShot;

    // Use this for initialization
    void Start ()
    {
        lockShot = GetComponentInChildren<UbhSpreadNwayLockOnShot>();
        lockShot.AimTarget();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(lockShot.m_targetTransform != null)
        {
            Vector3 diff = lockShot.m_targetTransform.position - transform.position;
            float targetAngle = Mathf.Atan2(diff.y, diff.x) * 180f / Mathf.PI - 90f;

            Quaternion targetRotation = Quaternion.AngleAxis(targetAngle, Vector3.forward);

            // At 60 fps the factor is 6, which Slerp clamps to 1, so it snaps to face the target.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 360f);
        }
    }
}
