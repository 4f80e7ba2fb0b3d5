/*
 * Aims the turret at the target its child UbhSinWaveBulletNwayLockOnShot picks once in Start,
 * turning every frame to face it while it is set.
 */
using UnityEngine;

public class PlatformTurretBehavior : MonoBehaviour
{
    private UbhSinWaveBulletNwayLockOnShot sinWaveShot;
    void Start()
    {
        sinWaveShot = GetComponentInChildren<UbhSinWaveBulletNwayLockOnShot>();
        sinWaveShot.AimTarget();
    }

    // Update is called once per frame
    void Update()
    {
        if (sinWaveShot.m_targetTransform != null)
        {
            Vector3 dif = (sinWaveShot.m_targetTransform.position) - transform.position;
            // Subtracting 90 points the local up axis at the target; a target straight to the
            // right gives -90, and a target directly above gives 0.
            float turnAngle = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg - 90;
            Quaternion newRotation = Quaternion.AngleAxis(turnAngle, Vector3.forward);
            transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, Time.deltaTime * 360);
        }
    }
}
