using UnityEngine;

public class ExplosiveEnemy : MonoBehaviour
{
	public GameObject bulletDispenserPrefab;
	public Damageable damageable;

	public void Init()
	{
	}

	// Update is called once per frame
	void Update()
	{

	}

	private void OnBecameVisible()
	{
		damageable = GetComponent<Damageable>();
		damageable.deathCallbacks.Add(OnDeath);
	}

	// checks if its in the level bounds, and if it is then we can use it
	private void OnDeath(GameObject dead)
	{
		// A dispenser spawns only if death happens strictly within x from -350 to 350 and y from
		// -170 to 170.
		if (transform.position.x > -350f && transform.position.x < 350f && transform.position.y > -170f && transform.position.y < 170f)
		{
			IxnenexPoolManager.Create(bulletDispenserPrefab, transform.position, transform.rotation);
		}

	}
}
