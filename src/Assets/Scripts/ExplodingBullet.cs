/*
 * Hooks the sibling DamagingBullet's hit callback in Start, so the first target hit in each spawn
 * gets a bulletDispenserPrefab instance created at its position and rotation.
 */
using UnityEngine;

public class ExplodingBullet : MonoBehaviour
{
    public GameObject bulletDispenserPrefab;
    // Start is called before the first frame update
    public void Start()
    {
        DamagingBullet dBullet = GetComponent<DamagingBullet>();
        if (dBullet != null)
        {
            dBullet.hitTargetCallback = OnHit;
        }
    }

    public void OnHit(int player, Damageable target)
    {
        IxnenexPoolManager.Create(bulletDispenserPrefab, target.transform.position, target.transform.rotation);
    }

}
