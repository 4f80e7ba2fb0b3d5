/*
 * Runs a carrier boss that rises into view and then sweeps between two fixed points. While
 * sweeping it opens rocket doors, launches fighter waves and releases an ad craft from its gate;
 * below half health it adds broadside volleys and a red tint, and below three quarters random
 * explosions. Init must run before the first Update, which reads the Damageable that only Init
 * fetches; Init starts Appear, which switches to Movement when the entry ends. SpawnAd pauses the
 * sweep through the shared moving flag. BossDeath stops all coroutines and runs BossDeathProcess,
 * which invokes the callback and destroys the object.
 */
using System.Collections;
using UnityEngine;

public class CarrierBoss : MonoBehaviour
{
	public GameObject exhaust;
	public GameObject[] rocketDoorsLeft;
	public GameObject[] rocketDoorsRight;
	public GameObject fighterPrefab;
	public SpriteRenderer sr;

	private float lifeTime;
	private Stage stage;
	[HideInInspector]
	public Damageable damageable;
	private LevelEvents lEvents;
	private float stageTime;
	private BossDeathCallback bossDeathCallback;
	private const float TURN_SPEED = 30f;
	private const float MOVEMENT_SPEED = 50f;
	private const float ROCKET_DOOR_TIME = 4f;
	private const float FIGHTER_SPAWN_DELAY = 4f;
	private const float LAST_BROADISDER_DELAY = 8f;
	private const float AD_SPAWN_DELAY = 10f;
	private float lastFighterSpawn;
	private float lastAdSpawn;
	/// <summary>
	/// Starts at the full delay, so the first volley fires on the first frame below half health and
	/// then every 8 seconds.
	/// </summary>
	private float lastBroadsider = LAST_BROADISDER_DELAY;
	private float lastExplosion;
	private float lastRocketDoorOpen;
	private bool moving = true;

	public GameObject[] broadSiders;
	public GameObject shuriken;
	public GameObject carrierAd;
	public GameObject carrierGate;

	// Defines the movement pattern
	public float FULL_MOVEMENT_CYCLE = 8f;
	public float rightmostRotationEuler;
	public float leftMostRotationEuler = 90f;// rotation when on the left side
	private Vector3 rightMostPosition = new Vector3(240f, -100f, 0f);// if we are on the right side
	private Vector3 leftMostPosition = new Vector3(-180f, 150f, 0f);// if we are at the left side
	private float moveTime;
	private bool movingForward;
	private Quaternion leftmostRotation;
	private Quaternion rightmostRotation;

	// Visuals
	private const float APPEAR_TIME = 4f;

	/// <summary>
	/// The multiplayer step passes half of getHp as read after the INSANE step. Starting Appear
	/// here runs its first frame at once, which offsets the rocket door timer and builds the sweep
	/// rotations.
	/// </summary>
	public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
	{
		lastAdSpawn = AD_SPAWN_DELAY;
		lifeTime = 0f;
		lEvents = _lEvents;
		stage = Stage.Appearance;

		StartCoroutine(Appear());


		damageable = GetComponent<Damageable>();
		damageable.Init();
		if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.INSANE)
		{
			damageable.AdjustHp(50f);
		}
		if (Session.getInstance().currentPlayerAmount > 1)
		{
			damageable.AdjustHp(damageable.getHp() / 2f);
		}
		sr = GetComponent<SpriteRenderer>();


		bossDeathCallback = _bossDeathCallback;
		damageable.deathCallbacks.Add(BossDeath);
	}

	void Start()
	{

	}

	/// <summary>
	/// Shows each broadside in array order for 0.5 seconds, one at a time, so three broadsides take
	/// 1.5 seconds.
	/// </summary>
	private IEnumerator FireBroadsiders()
	{
		for (int i = 0; i < broadSiders.Length; i++)
		{
			broadSiders[i].gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			broadSiders[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Pauses the sweep by clearing moving, lowers the gate, launches an ad, raises the gate and
	/// resumes; each phase lasts about 0.5 seconds, and the gate is snapped back afterwards to
	/// remove frame-time drift.
	/// </summary>
	private IEnumerator SpawnAd()
	{
		var prevGatePosition = carrierGate.transform.position;

		moving = false;

		var prevScale = exhaust.transform.localScale;
		StartCoroutine(UIUtil.Rescale(exhaust, Vector3.one * 0.2f, 0.4f));

		float t = 0f;
		while (t < 0.5f)
		{
			t += Time.deltaTime;
			carrierGate.transform.Translate(0f, -50f * Time.deltaTime, 0f);
			yield return null;
		}

		// The ad faces 90 degrees past the boss's heading, and Translate moves it along its own up
		// axis.
		var ad = IxnenexPoolManager.Create(carrierAd, transform.position, Quaternion.Euler(0f, 0f, transform.rotation.eulerAngles.z + 90f));
		t = 0f;
		while (t < 0.5f)
		{
			t += Time.deltaTime;
			// Roughly 120 units per second for half a second, about 60 units; the 0.5 cap limits
			// how far one long frame can move it.
			ad.transform.Translate(Vector3.up * Mathf.Min(Time.deltaTime, 0.5f) * 120f);
			yield return null;
		}

		StartCoroutine(UIUtil.Rescale(exhaust, prevScale, 0.49f));

		t = 0f;
		while (t < 0.5f)
		{
			t += Time.deltaTime;
			carrierGate.transform.Translate(0f, MOVEMENT_SPEED * Time.deltaTime, 0f);
			yield return null;
		}

		carrierGate.transform.position = prevGatePosition;
		moving = true;
	}

	// Update is called once per frame
	void Update()
	{
		lifeTime += Time.deltaTime;


		lastRocketDoorOpen += Time.deltaTime;
		// Positioning and rotation shize on movement state
		if (stage == Stage.Movement)
		{
			if (moving)
				moveTime += Time.deltaTime;
			// SmoothStep clamps t to 0..1 and eases both ends; e.g. at moveTime 2 of 8 the forward
			// leg gives 0.156 and the backward leg 0.844, so the same timer runs the path in
			// either direction.
			float t = moveTime / FULL_MOVEMENT_CYCLE;
			if (movingForward)
			{
				t = Mathf.SmoothStep(0f, 1f, t);
			}
			else
			{
				t = Mathf.SmoothStep(1f, 0f, t);
			}

			// Flips direction 0.05 seconds before the cycle ends and restarts the timer; the
			// exhaust goes to full size going forward and to 0.3 on the return.
			if (moving && moveTime >= FULL_MOVEMENT_CYCLE - 0.05f)
			{
				movingForward = !movingForward;

				if (movingForward)
					StartCoroutine(UIUtil.Rescale(exhaust, Vector3.one, 0.4f));
				else
					StartCoroutine(UIUtil.Rescale(exhaust, Vector3.one * 0.3f, 0.4f));
				moveTime = 0f;
			}
			transform.position = Vector3.Lerp(rightMostPosition, leftMostPosition, t);
			transform.rotation = Quaternion.Lerp(rightmostRotation, leftmostRotation, t);

			// Open the rocket door every few seconds
			if (lastRocketDoorOpen > ROCKET_DOOR_TIME)
			{
				for (int i = 0; i < rocketDoorsLeft.Length; i++)
				{
					rocketDoorsLeft[i].gameObject.SetActive(true);
				}

				lastRocketDoorOpen = 0f;
			}
		}

		// Fire broadsiders when u reach 50%	
		if (damageable.getHpPercentage() < 0.5f && !damageable.isDead)
		{
			lastBroadsider += Time.deltaTime;
			if (lastBroadsider > LAST_BROADISDER_DELAY)
			{
				StartCoroutine(FireBroadsiders());
				lastBroadsider = 0f;
			}
		}

		if (stage == Stage.Movement)
		{
			// Spawn a bunch of fighters everytime the timer expires
			lastFighterSpawn -= Time.deltaTime;
			// lastFighterSpawn starts at 0, so the first wave spawns on the first Movement frame.
			if (lastFighterSpawn <= 0f)
			{
				var amount = 2;
				// Relies on the difficulty enum order: NORMAL and anything below it get one
				// fighter per wave instead of two, and NORMAL waits 6 seconds between waves
				// instead of 4.
				if (Session.getInstance().difficultyMode <= Session.DIFFICULTY_MODE.NORMAL)
				{
					amount = 1;
				}
				for (int i = 0; i < amount; i++)
				{
					lastFighterSpawn = FIGHTER_SPAWN_DELAY;

					if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.NORMAL)
						lastFighterSpawn *= 1.5f;

					// Fighters in one wave are spaced 80 units apart in x from 430, each at a
					// random y between -113.33 and 113.33.
					GameObject fighter = IxnenexPoolManager.Create(fighterPrefab, new Vector3(430f + 80 * i, Random.Range(113.333336f, -113.333336f)), Quaternion.Euler(0f, 0f, 90f));
					Damageable fighterDamageable = fighter.GetComponent<Damageable>();
					fighterDamageable.Init();
					StraightEnemyMovement movement = fighter.GetComponent<StraightEnemyMovement>();
					movement.Init(0f, 1f, 125f, 0f, true);
					MasterLevelManager.InitSpawnedEnemy(fighter);
				}
			}

			lastAdSpawn -= Time.deltaTime;
			if (lastAdSpawn <= 0f)
			{
				StartCoroutine(SpawnAd());
				lastAdSpawn = AD_SPAWN_DELAY;
			}
		}

		// Start producing explosions when at 75%
		if (damageable.getHpPercentage() < 0.75f)
		{
			lastExplosion -= Time.deltaTime;
			if (lastExplosion < 0.01f)
			{
				GameObject g = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-24, 24), transform.position.y + Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
				float scale = transform.localScale.x * Random.Range(0.1f, 0.15f);
				g.transform.localScale = new Vector3(scale, scale);
				// The interval shrinks with health, e.g. 0.9 seconds at 60%, and any fraction
				// under about 0.167 hits the 0.25 floor.
				lastExplosion = Mathf.Max(1.5f * damageable.getHpPercentage(), 0.25f);
			}
		}

		// Start turning red @ 50%
		if (damageable.getHpPercentage() < 0.5f)
		{
			// At 40% blend is 0.8, a light red tint; it reaches pure red at 0%.
			float blend = damageable.getHpPercentage() / 0.5f;
			sr.color = new Color(1f, blend, blend, 1f);
		}
	}

	public IEnumerator Appear()
	{

		lastRocketDoorOpen -= ROCKET_DOOR_TIME;

		movingForward = true;
		// The rotations are built once here from the inspector fields, so later edits to those
		// fields do not change the sweep.
		leftmostRotation = Quaternion.Euler(0f, 0f, leftMostRotationEuler);
		rightmostRotation = Quaternion.Euler(0f, 0f, rightmostRotationEuler);
		Vector3 basePosition = new Vector3(240f, -300f);
		float t = 0f;
		while (t < APPEAR_TIME)
		{
			t += Time.deltaTime;
			transform.position = Vector3.Lerp(basePosition, rightMostPosition, t / APPEAR_TIME);
			yield return null;
		}
		lEvents.db.Show("boss4", "oxelg_captain", "carrier_appeared");
		transform.position = rightMostPosition;
		stage = Stage.Movement;
	}


	private enum Stage
	{
		Appearance,
		Movement,
		Dead
	}

	/// <summary>
	/// Runs as a Damageable death callback; it stops every coroutine, including a SpawnAd in
	/// progress, and hides the broadsides, the left rocket doors and the shuriken.
	/// </summary>
	public void BossDeath(GameObject deadObject)
	{
		AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_4_DEAD);
		lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
		{
			new ConversationManager.ConversationLine("oxelg_captain", "boss4", "sky_level_2_boss_defeated", DialogBox.ActiveBgType.Dying),
			lEvents.GetRandomBossDefeatedLine()
		}));
		StopAllCoroutines();
		for (int i = 0; i < broadSiders.Length; i++)
		{
			broadSiders[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < rocketDoorsLeft.Length; i++)
		{
			rocketDoorsLeft[i].gameObject.SetActive(false);
		}
		shuriken.gameObject.SetActive(false);

		StopAllCoroutines();
		StartCoroutine(BossDeathProcess());
	}

	public IEnumerator BossDeathProcess()
	{
		// Dead stops the movement, fighter and ad branches of Update; the explosions and red tint
		// there still run because they check only health.
		stage = Stage.Dead;

		foreach (UbhShotCtrl shotCtrl in GetComponentsInChildren<UbhShotCtrl>())
		{
			shotCtrl.enabled = false;
		}

		float t = 0f;
		float lastExpl = 0f;
		while (t < 2f)
		{
			t += Time.deltaTime;
			lastExpl -= Time.deltaTime;

			// Scale falls linearly from 1 to 0.7 over the 2 seconds, e.g. 0.85 at t = 1, and the
			// explosions in Update shrink with it.
			float lScale = (1f - t / 2f * 0.3f);
			transform.localScale = new Vector3(lScale, lScale);

			if (lastExpl < 0.01f)
			{
				lastExpl = 0.25f;
				GameObject g = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
				lScale = t / 2f;
				g.transform.localScale = new Vector3(0.4f - 0.2f * lScale, 0.4f - 0.2f * lScale);
			}

			yield return null;
		}

		IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
		EffectDirector.activeDirector.camera.Shake(8f, 1f);

		if (bossDeathCallback != null)
		{
			bossDeathCallback();
		}

		Destroy(gameObject);
	}

	public delegate void BossDeathCallback();
}
