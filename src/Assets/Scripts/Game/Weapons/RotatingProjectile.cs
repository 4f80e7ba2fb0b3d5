/*
 * Spins the object about z at turnSpeed degrees per second, whatever the frame rate.
 */
using UnityEngine;

public class RotatingProjectile : MonoBehaviour
{

    public float turnSpeed = 25;

    void Update()
    {

        transform.Rotate(0, 0, turnSpeed * Time.deltaTime);
    }
}
