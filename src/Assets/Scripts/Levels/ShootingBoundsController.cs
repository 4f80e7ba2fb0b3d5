/*
 * Disables this object's UbhShotCtrl (or one in its children) outside the box x ±350, y ±170,
 * stopping its routine, and re-enables it once the object is strictly inside. Re-enabling does not
 * start a routine.
 */
using UnityEngine;

public class ShootingBoundsController : MonoBehaviour
{

    UbhShotCtrl controller;

    void Start()
    {
        controller = GetComponent<UbhShotCtrl>();
        if (controller == null)
        {
            controller = GetComponentInChildren<UbhShotCtrl>();
        }
    }

    void Update()
    {
        if (controller.enabled)
        {
            if ((transform.position.x < -350 || transform.position.x > 350 || transform.position.y < -170 || transform.position.y > 170))
            {
                controller.StopShotRoutine();
                controller.enabled = false;
            }
        }
        else
        {
            if ((transform.position.x > -350 && transform.position.x < 350 && transform.position.y > -170 && transform.position.y < 170))
            {
                controller.enabled = true;
            }
        }
    }
}
