/*
 * Every 6 seconds while alive, shows the broadsides one after another for 0.5 seconds each; a
 * volley stops early once the Damageable reports death.
 */
using System.Collections;
using UnityEngine;

public class CarrierEnemy : MonoBehaviour
{
	private Damageable damageable;
	private float lifeTime;

	public GameObject[] broadSiders;
	private const float LAST_BROADISDER_DELAY = 6f;

	/// <summary>
	/// Fetches the Damageable only once and restarts the timer, so each pooled reuse waits a full 6
	/// seconds.
	/// </summary>
	private void OnEnable()
	{
		if (damageable == null)
		{
			damageable = GetComponent<Damageable>();
		}
		lifeTime = 0f;
	}


	void Start()
	{

	}

	private IEnumerator FireBroadsiders()
	{
		for (int i = 0; i < broadSiders.Length && !damageable.isDead; i++)
		{
			broadSiders[i].gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			broadSiders[i].gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update()
	{
		lifeTime += Time.deltaTime;

		if (lifeTime > LAST_BROADISDER_DELAY && !damageable.isDead)
		{
			StartCoroutine(FireBroadsiders());
			lifeTime = 0f;
		}
	}
}
