/*
 * Marks a path point and carries a shooting flag.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour {

    public bool shootingWaypoint = false;

    private float idleTime = 0;
}
