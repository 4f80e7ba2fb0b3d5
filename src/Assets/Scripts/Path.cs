/*
 * Holds an ordered list of waypoints and, in the Scene view, draws the route as lines joining each
 * waypoint to the next, with a 10-unit wire sphere at each one.
 */
using UnityEngine;

public class Path : MonoBehaviour
{
    public Waypoint[] pathWaypoints;

    public Color rayColor = Color.white;

    void OnDrawGizmos()
    {
        Gizmos.color = rayColor;
        for (int i = 0; i < pathWaypoints.Length; i++)
        {
            if (i > 0)
            {
                Gizmos.DrawLine(pathWaypoints[i - 1].transform.position, pathWaypoints[i].transform.position);
            }
            Gizmos.DrawWireSphere(pathWaypoints[i].transform.position, 10f);
        }
    }
}
