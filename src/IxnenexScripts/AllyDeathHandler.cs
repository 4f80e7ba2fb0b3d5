/*
 * Adds death effects to an ally. Once hp drops below 2 it spawns small silent explosions around
 * itself every quarter second. After death it shrinks to 10% scale over 3.6 seconds while
 * jittering vertically. Awake initialises the Damageable, and Start registers OnDeath, which
 * reports this ally's type to LevelEvents.
 */
using UnityEngine;

public class AllyDeathHandler : MonoBehaviour
{
	private Damageable damageable;

	public AllyDescriptor.AType allyType;

	private LevelEvents levelEventManager;

	private float lastExplosion;

	private float deathTime;

	private float DEATH_TIME_GOING_DOWN = 4f;

	private float MIN_SCALE = 0.1f;

	private void Awake()
	{
		damageable = GetComponent<Damageable>();
		damageable.Init();
	}

	private void Start()
	{
		levelEventManager = GameObject.Find("EventSystem").GetComponent<LevelEvents>();
		damageable.deathCallbacks.Add(OnDeath);
	}

	public void OnDeath(GameObject player)
	{
		levelEventManager.AllyDied(player, allyType);
	}

	public void Update()
	{
		if (damageable.getHp() < 2f)
		{
			lastExplosion -= Time.deltaTime;
			if (lastExplosion < 0.01f)
			{
				// Offsets are integers from -12 to 11, because Random.Range with ints excludes the
				// maximum. Each explosion is 10 to 15% of the ally's x scale.
				GameObject explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.silentExplosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
				float scale = transform.localScale.x * Random.Range(0.1f, 0.15f);
				explosion.transform.localScale = new Vector3(scale, scale);
				lastExplosion = 0.25f;
			}
		}
		if (damageable.isDead)
		{
			deathTime += Time.deltaTime;
			// Example: at deathTime 2 the scale is 0.5, and from 3.6 seconds on it stays at
			// MIN_SCALE 0.1.
			float scale = Mathf.Max(MIN_SCALE, 1f - deathTime / DEATH_TIME_GOING_DOWN);
			transform.localScale = new Vector3(scale, scale);
			// Random.Range(-5, 5) returns an int from -5 to 4, moving the ally up to 5 units per
			// second.
			transform.position = new Vector3(transform.position.x, transform.position.y + Random.Range(-5, 5) * Time.deltaTime, transform.position.z);
		}
	}
}
