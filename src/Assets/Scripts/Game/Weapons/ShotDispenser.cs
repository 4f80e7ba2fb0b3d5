/*
 * Returns this object to the pool when OnShotDone is called.
 */
using UnityEngine;

public class ShotDispenser : MonoBehaviour
{
    public void OnShotDone()
    {
        IxnenexPoolManager.Return(gameObject);
    }

}
