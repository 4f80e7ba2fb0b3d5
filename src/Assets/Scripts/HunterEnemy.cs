/*
 * Repeats a fixed laser cycle. Update starts FireLasers whenever none is running. FireLasers waits
 * 3 s, shows the aiming ray for 2 s, fires for 4 s, then clears activeCoroutine so the next frame
 * starts a new cycle. OnDisable shuts off both rays and stops the cycle, so a re-enabled object
 * starts again from the 3 s wait.
 */
using System.Collections;
using UnityEngine;

public class HunterEnemy : MonoBehaviour
{
    public LaserRay aimingRay;
    public LaserRay firingRay;

    private Coroutine activeCoroutine;

    private void OnDisable()
    {
        aimingRay.TurnOff(true);
        firingRay.TurnOff(true);
        this.StopAllCoroutines();
        activeCoroutine = null;
    }

    private IEnumerator FireLasers()
    {
        Debug.Log("Firing lasers..");
        yield return new WaitForSeconds(3f);
        aimingRay.gameObject.SetActive(true);
        aimingRay.TurnOn();
        Debug.Log("Turned on aiming ray..");
        yield return new WaitForSeconds(2f);
        aimingRay.TurnOff(false);
        firingRay.gameObject.SetActive(true);
        firingRay.TurnOn();
        Debug.Log("Firing!..");
        yield return new WaitForSeconds(4f);
        firingRay.TurnOff(false);
        // Clearing the handle is what lets Update start the next cycle.
        activeCoroutine = null;
        yield break;
    }

    // Update is called once per frame
    void Update()
    {
        if (activeCoroutine == null)
        {
            activeCoroutine = StartCoroutine(FireLasers());
        }
    }
}
