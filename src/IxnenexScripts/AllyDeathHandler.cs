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
				GameObject obj = IxnenexPoolManager.Create(EffectDirector.activeDirector.silentExplosionPrefab, new Vector3(base.transform.position.x + (float)Random.Range(-12, 12), base.transform.position.y + (float)Random.Range(-12, 12), base.transform.position.z), UIUtil.RandomAngle());
				float num = base.transform.localScale.x * Random.Range(0.1f, 0.15f);
				obj.transform.localScale = new Vector3(num, num);
				lastExplosion = 0.25f;
			}
		}
		if (damageable.isDead)
		{
			deathTime += Time.deltaTime;
			float num2 = Mathf.Max(0.1f, 1f - deathTime / DEATH_TIME_GOING_DOWN);
			base.transform.localScale = new Vector3(num2, num2);
			base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + (float)Random.Range(-5, 5) * Time.deltaTime, base.transform.position.z);
		}
	}
}
