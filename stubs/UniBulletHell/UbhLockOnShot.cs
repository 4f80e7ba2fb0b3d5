// Stand-in for Uni Bullet Hell: the lock-on part of the LockOn shots. m_angle is the pattern's direction (the
// line, the n-way's centre, the circle's hole); AimTarget (public in the project's copy) turns it at the target,
// found by tag when unset.
using UnityEngine;

public abstract class UbhLockOnShot : UbhBaseShot
{
    public float m_angle = 180f;
    public bool m_setTargetFromTag = true;
    public string m_targetTagName = "Player";
    public Transform m_targetTransform;
    public bool m_aiming;

    public void AimTarget()
    {
        if (m_targetTransform == null && m_setTargetFromTag)
        {
            foreach (GameObject go in PlayerLoop.Objects())
            {
                if (go.activeInHierarchy && go.CompareTag(m_targetTagName))
                {
                    m_targetTransform = go.transform;
                    break;
                }
            }
        }
        if (m_targetTransform != null)
        {
            m_angle = AngleTo(m_targetTransform.position);
        }
    }
}
