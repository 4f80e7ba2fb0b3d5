/*
 * Applies continuous laser damage to every Damageable inside this trigger: enter and exit events
 * keep activeCollisions current, and Update damages each listed target with ray.laserDamage.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfiniteLaserCollider : MonoBehaviour
{
    public LaserRay ray;
    public List<Damageable> activeCollisions;
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Turning the ray off drops all tracked targets, and they are only tracked again by
        // entering the trigger anew.
        if (!ray.turnedOn && activeCollisions.Count > 0)
        {
            activeCollisions.Clear();
            Debug.Log("Turned the ray off, cleared collisions");
        }
        // Damage is applied once per frame at full laserDamage, not scaled by deltaTime, so the
        // damage rate follows the frame rate.
        for (int i = activeCollisions.Count - 1; i >= 0; i--)
        {
            activeCollisions[i].TakeDamage(ray.laserDamage, true, true);

        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Targets are only tracked while the laser deals damage; one that enters while damage is
        // zero is never added.
        if (ray.laserDamage > 0)
        {
            Damageable damageable = collision.GetComponent<Damageable>();
            if (damageable != null)
            {
                activeCollisions.Add(damageable);
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (ray.laserDamage > 0f)
        {
            Damageable damageable = collision.GetComponent<Damageable>();
            if (damageable != null)
            {
                // Removes only the first entry matching by GameObject, so a target added twice
                // needs two exits to leave the list.
                for (int i = 0; i < activeCollisions.Count; i++)
                {
                    if (activeCollisions[i].gameObject == collision.gameObject)
                    {
                        activeCollisions.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }


}
