/*
 * A pooled enemy that visits the waypoints of activePath in order, easing down near each one and
 * speeding back up. After the last waypoint it flies left until leaving fixed world bounds and
 * returns to the pool. Init must set the path before Update runs. The object is also returned when
 * it leaves view after having been seen, or on death with an explosion.
 */
using UnityEngine;

public class WaypointFollower : MonoBehaviour
{
	public Path activePath;

	private int wayIndex = 0;
	private float maxspeed, speed;

    [HideInInspector]
    public Damageable unitHandler;

	private bool wasVisible;

	private float distToNext;

	public void Init(Path _path, float _speed, bool initUnitHandler = true)
	{
		activePath = _path;
		wayIndex = 0;

		if (wayIndex < activePath.pathWaypoints.Length)
		{
			// Length of the current leg, taken when the leg starts. Update slows the unit within
			// its last tenth.
			distToNext = Vector3.Distance(transform.position, activePath.pathWaypoints[0].transform.position);
		}
		
		maxspeed = _speed;
		speed = maxspeed;

        if (initUnitHandler)
        {
            if (unitHandler == null)
            {
                unitHandler = GetComponent<Damageable>();
            }

            unitHandler.Init();
            unitHandler.deathCallbacks.Add(new Damageable.OnDeath(HandleDeath));
        }

		wasVisible = false;
	}

	void OnBecameVisible()
	{
		wasVisible = true;
	}

	void OnBecameInvisible()
	{
		// unitHandler can be null when Init skipped setting it up.
		if(wasVisible && unitHandler != null && unitHandler.isDead == false)
		{
			IxnenexPoolManager.Return(gameObject);
		}
	}

	public void HandleDeath(GameObject deadObject)
	{
		EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
		IxnenexPoolManager.Return(gameObject);
	}

	private void Update()
	{
		if (speed < maxspeed)
		{
			// Regains speed at half of maxspeed per second, so going from the floor of maxspeed/2
			// back to full takes one second.
			speed += maxspeed / 2 * Time.deltaTime;

			if (speed > maxspeed)
			{
				speed = maxspeed;
			}
		}


		if (wayIndex >= activePath.pathWaypoints.Length)
		{
			transform.position -= new Vector3(speed * Time.deltaTime, 0);

            if (transform.position.y < -510 || transform.position.y > 510 || transform.position.x < -1050 || transform.position.x > 1050)
            {
                IxnenexPoolManager.Return(gameObject);
            }
        }
		else
		{
			float dist = Vector3.Distance(transform.position, activePath.pathWaypoints[wayIndex].transform.position);

			// On a 200-unit leg, slowing starts within 20 units, at maxspeed per second and never
			// below maxspeed/2.
			if (dist < distToNext / 10 && speed > 1)
			{
				speed -= maxspeed * Time.deltaTime;

				if (speed < maxspeed / 2)
				{
					speed = maxspeed / 2;
				}
			}

			transform.position = Vector3.MoveTowards(transform.position, activePath.pathWaypoints[wayIndex].transform.position, speed * Time.deltaTime);

			// A waypoint counts as reached within 2 units; MoveTowards never overshoots the
			// target.
			if (Vector3.Distance(transform.position, activePath.pathWaypoints[wayIndex].transform.position) < 2)
			{
				wayIndex++;

				if (wayIndex < activePath.pathWaypoints.Length)
				{
					distToNext = Vector3.Distance(transform.position, activePath.pathWaypoints[wayIndex].transform.position);
				}
			}
		}
	}
}
