// Stand-in for Uni Bullet Hell: runs its shots in order, each followed by its delay, once or in a loop, from
// StartShotRoutine until StopShotRoutine. It starts by itself on enable (m_startOnAwake) and stops when disabled.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UbhShotCtrl : MonoBehaviour
{
    [Serializable]
    public class ShotInfo
    {
        public UbhBaseShot m_shotObj;
        public float m_afterDelay = 0.1f;
    }

    public bool m_startOnAwake = true;
    public float m_startOnAwakeDelay = 1f;
    public bool m_loop = true;
    public List<ShotInfo> m_shotList = new List<ShotInfo>();

    private bool m_shooting;
    private Coroutine m_routine;

    void OnEnable()
    {
        if (m_startOnAwake)
        {
            StartShotRoutine(m_startOnAwakeDelay);
        }
    }

    void OnDisable()
    {
        StopShotRoutine();
    }

    public void StartShotRoutine(float startDelay = 0f)
    {
        if (m_shooting || m_shotList == null || m_shotList.Count == 0)
        {
            return;
        }
        m_shooting = true;
        m_routine = StartCoroutine(ShotCoroutine(startDelay));
        if (m_routine == null)
        {
            m_shooting = false;
        }
    }

    public void StopShotRoutine()
    {
        if (m_routine != null)
        {
            StopCoroutine(m_routine);
            m_routine = null;
        }
        m_shooting = false;
    }

    private IEnumerator ShotCoroutine(float startDelay)
    {
        if (startDelay > 0f)
        {
            yield return new WaitForSeconds(startDelay);
        }
        do
        {
            foreach (ShotInfo info in m_shotList)
            {
                if (info.m_shotObj != null)
                {
                    info.m_shotObj.Shot();
                }
                yield return new WaitForSeconds(info.m_afterDelay);
            }
        } while (m_loop);
        m_shooting = false;
        m_routine = null;
    }
}
