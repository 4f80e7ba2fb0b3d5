/*
 * Runs the final boss: it slides in, then bobs vertically while keeping a guardship above and
 * below it, streaming fighters and firing a staggered laser from one side or, at half health or
 * below, from both. Init must run before the first Update, which reads the Damageable set there;
 * Init starts Appear, which enters Movement and spawns both guardships. Guardship deaths come back
 * through PlatformDeath, which empties the slot and restarts the respawn timer that Update
 * advances. The boss's own death runs BossDeath, which kills the remaining guardships and starts
 * BossDeathProcess, ending with the callback.
 */
using System.Collections;
using UnityEngine;

public class FinalBoss : MonoBehaviour
{
	public GameObject[] exhausts;

	public GameObject[] guardshipPrefabs; // prefab its going to use to instantiate the guardship

	public SpriteRenderer sr; // used to make his sprite turn red

	private Stage stage; // keeps track of the stage for the update method

	public float GUARDSHIP_DEATH_DELAY = 6f;

	private const float TURN_SPEED = 30f;

	private const float MOVEMENT_SPEED = 50f;

	public GameObject eyeAnimation;

	public AudioClip laserWarn;

	[HideInInspector]
	public Damageable damageable;

	private LevelEvents lEvents;

	private float stageTime;

	private BossDeathCallback bossDeathCallback;
	public GameObject fighterPrefab;

	public float FIGHTER_SPAWN_DELAY = 4f;

	private float lastTopGuardshipDeath;

	private float lastBottomGuardshipDeath;

	private float lastFighterSpawn;

	private float lastLaserFire;

	private float lastExplosion;

	public float LASER_FIRE_DELAY = 8f;

	public float TURN_TIME = 2f;

	public float LASER_FIRING_TIME = 3f;

	private bool hasTopGuardship;

	private bool hasBottomGuardship;

	private GameObject topGuardship; // holds the guardship in the top spot

	private GameObject bottomGuardship; // holds the guardship in the bottom spot

	private const float APPEAR_TIME = 4f;

	public GameObject[] leftLaserParts; // hold the laser parts for the left laser

	public LaserRay leftLaser;

	public GameObject[] rightLaserParts;// holds the laser parts for the right laser

	public LaserRay rightLaser;

	/// <summary>
	/// A zero x scale is the retracted state of a laser part; fireLaser grows parts from it to full
	/// size and back.
	/// </summary>
	private Vector3 baseLaserScale = new Vector3(0f, 1f);

	/// <summary>
	/// The multiplayer step passes half of getHp as read after the INSANE step.
	/// </summary>
	public void Init(LevelEvents _lEvents, BossDeathCallback _bossDeathCallback)
	{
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

	/// <summary>
	/// Picks a random prefab and places it at y 127.5 rotated -90 degrees; the bottom spawn mirrors
	/// this at y -127.5 rotated 90.
	/// </summary>
	private void SpawnTopGuardship()
	{
		// choose a guardship and instantiate it
		var spawned = IxnenexPoolManager.Create(guardshipPrefabs[Random.Range(0, guardshipPrefabs.Length)], new Vector3(0f, 127.5f), Quaternion.Euler(0f, 0f, -90f));
		hasTopGuardship = true;
		topGuardship = spawned;

		spawned.GetComponent<Damageable>().deathCallbacks.Add(PlatformDeath);
	}

	private void SpawnBottomGuardship()
	{
		// choose a guardship and instantiate it
		var spawned = IxnenexPoolManager.Create(guardshipPrefabs[Random.Range(0, guardshipPrefabs.Length)], new Vector3(0f, -127.5f), Quaternion.Euler(0f, 0f, 90f));
		hasBottomGuardship = true;
		bottomGuardship = spawned;

		spawned.GetComponent<Damageable>().deathCallbacks.Add(PlatformDeath);
	}

	/// <summary>
	/// Tells the slots apart only by the sign of the dead guardship's y, so the top guardship has
	/// to be above 0 when it dies to free the top slot.
	/// </summary>
	private void PlatformDeath(GameObject platform)
	{
		// figures out which one was removed
		if (platform.transform.position.y > 0f)
		{
			hasTopGuardship = false;
			topGuardship = null;
			lastTopGuardshipDeath = 0f;
		}
		else
		{
			hasBottomGuardship = false;
			bottomGuardship = null;
			lastBottomGuardshipDeath = 0f;
		}
	}

	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Wiggle side to side on movement state
		if (stage == Stage.Movement)
		{
			stageTime += Time.deltaTime;
			// Bobs between y -85 and 85 at x 165, one full swing about every 6.28 seconds.
			transform.position = new Vector3(165f, 0f) + new Vector3(0f, 85f * Mathf.Sin(stageTime));

			// Sees when the guardship has been removed, spawns more things
			if (!hasTopGuardship)
			{
				// The timer advances only while the slot is empty and was zeroed on death, so a
				// replacement appears just over 6 seconds later.
				lastTopGuardshipDeath += Time.deltaTime;
				if (lastTopGuardshipDeath > GUARDSHIP_DEATH_DELAY)
				{
					SpawnTopGuardship();
				}
			}
			if (!hasBottomGuardship)
			{
				lastBottomGuardshipDeath += Time.deltaTime;
				if (lastBottomGuardshipDeath > GUARDSHIP_DEATH_DELAY)
				{
					SpawnBottomGuardship();
				}
			}
		}
		else if (stage == Stage.GuardshipCover || stage == Stage.LastStand)
		{
			// These stages swing twice as far, 170 units each way.
			stageTime += Time.deltaTime;
			transform.position = new Vector3(165f, 0f) + new Vector3(0f, 170f * Mathf.Sin(stageTime));
		}

		// lastFighterSpawn starts at 0, so a wave spawns on the first Movement frame.
		if (stage == Stage.LastStand || stage == Stage.Movement || stage == Stage.TakeBackgroundPosition)
		{
			// Spawn fighters based on intervals so theres always some
			lastFighterSpawn -= Time.deltaTime;
			if (lastFighterSpawn <= 0f)
			{
				var amount = 4;
				// Relies on the difficulty enum order: NORMAL and below get 2 fighters per wave,
				// higher modes 4.
				if (Session.getInstance().difficultyMode <= Session.DIFFICULTY_MODE.NORMAL)
				{
					amount = 2;
				}
				for (int i = 0; i < amount; i++)
				{
					// Each fighter starts at x 430 with a random y in -85..85 and is handed the
					// current player ships to target.
					GameObject fighter = IxnenexPoolManager.Create(fighterPrefab, new Vector3(430f, Random.Range(-85f, 85f), 0f), Quaternion.Euler(0f, 0f, 90f));
					TargetingEnemy targeting = fighter.GetComponent<TargetingEnemy>();
					targeting.Init(-1f, 233.33333f, 140f, MasterLevelManager.activeManager.playerShips, true);
					MasterLevelManager.InitSpawnedEnemy(fighter);
				}
				lastFighterSpawn = FIGHTER_SPAWN_DELAY;
			}
		}

		// Laser Firing stuff
		if (!damageable.isDead)
		{
			// This timer is not gated by stage, so it also counts during the 4 second entry; the
			// first laser fires about 8 seconds after the first Update.
			lastLaserFire += Time.deltaTime;
			if (lastLaserFire > LASER_FIRE_DELAY)
			{
				// Above half health one side is chosen at random, since the integer Random.Range
				// returns 0 or 1; at 50% or less both lasers fire together.
				if (damageable.getHpPercentage() > 0.5f)
				{
					if (Random.Range(0, 2) == 0)
					{
						StartCoroutine(fireLaser(leftLaserParts, leftLaser, 0.5f, 0.25f));
					}
					else
					{
						StartCoroutine(fireLaser(rightLaserParts, rightLaser, 0.5f, 0.25f));
					}
				}
				else
				{
					StartCoroutine(fireLaser(leftLaserParts, leftLaser, 0.5f, 0.25f));
					StartCoroutine(fireLaser(rightLaserParts, rightLaser, 0.5f, 0.25f));
				}
				lastLaserFire = 0f;
			}
		}

		// Start producing random explosions at 75%
		if (damageable.getHpPercentage() < 0.75f)
		{
			lastExplosion -= Time.deltaTime;
			if (lastExplosion < 0.01f)
			{
				GameObject g = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-24, 24), transform.position.y + Random.Range(-24, 24), transform.position.z), UIUtil.RandomAngle());
				float scale = transform.localScale.x * Random.Range(0.1f, 0.15f);
				g.transform.localScale = new Vector3(scale, scale);
				// The interval is 1.5 times the health fraction with a 0.5 second floor, e.g. 0.9
				// seconds at 60% and 0.5 at any fraction up to one third.
				lastExplosion = Mathf.Max(1.5f * damageable.getHpPercentage(), 0.5f);
			}
		}

		// Start turning red @ 50%
		if (damageable.getHpPercentage() < 0.5f)
		{
			// At 25% blend is 0.5, so the sprite is tinted (1, 0.5, 0.5).
			float blend = damageable.getHpPercentage() / 0.5f;
			sr.color = new Color(1f, blend, blend, 1f);
		}
	}

	/// <summary>
	/// Slides in from x 450 to x 150 over 4 seconds, then shows the dialog, enters Movement and
	/// spawns both guardships.
	/// </summary>
	public IEnumerator Appear()
	{
		Vector3 basePosition = new Vector3(450f, 0f, 0f);
		Vector3 targetPosition = new Vector3(150f, 0f, 0f);
		float t = 0f;
		while (t < APPEAR_TIME)
		{
			t += Time.deltaTime;
			transform.position = Vector3.Lerp(basePosition, targetPosition, t / APPEAR_TIME);
			yield return null;
		}
		lEvents.db.Show("boss8", "oxelg_king", "base_level_2_boss_appeared");
		transform.position = targetPosition;
		stage = Stage.Movement;
		SpawnTopGuardship();
		SpawnBottomGuardship();
	}

	/// <summary>
	/// Moves to (165, 0) over TURN_TIME, then enters LastStand with stageTime reset, so the bob
	/// restarts at sin 0, the same centre point.
	/// </summary>
	public IEnumerator TakeCenterPosition()
	{
		Vector3 startingPos = transform.position;
		Vector3 targetPos = new Vector3(165f, 0f);
		float t = 0f;
		while (t < TURN_TIME)
		{
			transform.position = Vector3.Lerp(startingPos, targetPos, t / TURN_TIME);
			t += Time.deltaTime;
			yield return null;
		}

		stage = Stage.LastStand;
		stageTime = 0f;
	}

	/// <summary>
	/// Dealing maxhp damage kills each remaining guardship, whose own death callback then runs
	/// PlatformDeath.
	/// </summary>
	public void BossDeath(GameObject deadObject)
	{
		if (hasTopGuardship)
		{
			Damageable topDamageable = topGuardship.GetComponent<Damageable>();
			topDamageable.TakeDamage(topDamageable.maxhp, true);
		}
		if (hasBottomGuardship)
		{
			Damageable bottomDamageable = bottomGuardship.GetComponent<Damageable>();
			bottomDamageable.TakeDamage(bottomDamageable.maxhp, true);
		}
		foreach (UbhShotCtrl ubhShotCtrl in GetComponentsInChildren<UbhShotCtrl>())
		{
			ubhShotCtrl.enabled = false;
		}

		AchievementWrapper.Complete(AchievementWrapper.AType.BOSS_8_DEAD);
		lEvents.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
		{
			new ConversationManager.ConversationLine("oxelg_king", "boss8", "final_boss_defeated", DialogBox.ActiveBgType.Dying)
		}));
		StartCoroutine(BossDeathProcess());
	}

	public IEnumerator BossDeathProcess()
	{
		stage = Stage.Dead;

		Vector3 currentPos = transform.position;
		Vector3 finalPos = new Vector3(transform.position.x, 0f, transform.position.z);

		float t = 0f;
		float lastExpl = 0f;
		while (t < 2f)
		{
			t += Time.deltaTime;
			lastExpl -= Time.deltaTime;

			// Eases the boss to y 0 over 2 seconds while shrinking it from scale 1 to 0.7; x and z
			// stay where they were.
			transform.position = Vector3.Lerp(currentPos, finalPos, Mathf.SmoothStep(0f, 1f, t / 2f));
			float lScale = (1f - t / 2f * 0.3f);
			transform.localScale = new Vector3(lScale, lScale);

			if (lastExpl < 0.01f)
			{
				lastExpl = 0.25f;
				GameObject g = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
				lScale = t / 2f;
				// An explosion every 0.25 seconds, shrinking from 0.4 to 0.2 as t runs from 0 to
				// 2.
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
	}

	// In addition to showing the laser, this functon is where the act of firing the laser takes place, it starts firing after the animation ends
	private IEnumerator fireLaser(GameObject[] laserParts, LaserRay activeLaser, float partExtensionTime, float partExtensionDelay)
	{
		// Turn on the warning animation
		eyeAnimation.gameObject.SetActive(true);
		MusicHandler.currentHandler.PlayAudio(laserWarn);

		// reset the laser part sizes
		for (int i = 0; i < laserParts.Length; i++)
		{
			// Every part starts from the retracted scale, wherever it was left.
			laserParts[i].transform.localScale = baseLaserScale;
		}

		float t = 0f;
		// Part i grows from i * partExtensionDelay until that time plus partExtensionTime, so with
		// Update's 0.5 and 0.25 and four parts the loop lasts 1.5 seconds, the last part growing
		// from 0.75 to 1.25.
		while (t < partExtensionTime + partExtensionDelay * laserParts.Length)
		{
			t += Time.deltaTime;
			for (int i = 0; i < laserParts.Length; i++)
			{
				float partTime = t - i * partExtensionDelay;
				if (partTime >= 0f && partTime <= partExtensionTime)
				{
					laserParts[i].transform.localScale = Vector3.Lerp(baseLaserScale, Vector3.one, Mathf.SmoothStep(0f, 1f, partTime / partExtensionTime));
				}
			}
			yield return null;
		}

		// The ray is switched on only after the extension finishes, and off after
		// LASER_FIRING_TIME, before the parts retract in the same stagger.
		activeLaser.TurnOn();
		yield return new WaitForSeconds(LASER_FIRING_TIME);
		activeLaser.TurnOff(false);

		t = 0f;
		while (t < partExtensionTime + partExtensionDelay * laserParts.Length)
		{
			t += Time.deltaTime;
			for (int i = 0; i < laserParts.Length; i++)
			{
				float partTime = t - i * partExtensionDelay;
				if (partTime >= 0f && partTime <= partExtensionTime)
				{
					laserParts[i].transform.localScale = Vector3.Lerp(Vector3.one, baseLaserScale, Mathf.SmoothStep(0f, 1f, partTime / partExtensionTime));
				}
			}
			yield return null;
		}

		// The warning eye stays visible for the whole extension, firing and retraction.
		eyeAnimation.gameObject.SetActive(false);
	}

	public delegate void BossDeathCallback();

	private enum Stage
	{
		Appearance,
		Movement,
		TakeBackgroundPosition,
		GuardshipCover,
		TakeCenterPosition,
		LastStand,
		Dead
	}
}
