/*
 * Handles health, damage, buffs and death notices for both players and enemies. Hits arrive
 * through OnTriggerEnter2D and the collision callbacks. DefaultCollision turns a hit into a
 * TakeDamage call. TakeDamage applies shields, pickups, the flash and knockback, and fires
 * deathCallbacks once hp falls to 0.1 or below. Update animates the knockback and the flash, keeps
 * the player's health bar in place and advances buff timers. Init must run on each reuse before
 * owners register callbacks, because it clears them. OnEnable and OnDisable keep
 * MasterLevelManager's unit counts in step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Damageable : MonoBehaviour {
	
	public delegate void OnCollision(Collider2D collider);
	public delegate void OnDamage();
	public delegate void OnDeath(GameObject deadObject);

	private const float DAMAGE_WHILE_FLASH_TIME = 0.15f;
	private const float ACCUMULATION_DROP_CONSTANT = 18;

	private SpriteRenderer sr;
	public Material damagedMaterial;
	/// <summary>
	/// While this is positive, a flash is in progress. For players it also acts as the
	/// invulnerability window.
	/// </summary>
	private float lastDamageTime = -0.01f;
	/// <summary>
	/// The default −1 is never above Random.Range(0,1), so coins drop only if the value is set
	/// higher.
	/// </summary>
	public float coinDropChance = -1f;
	public ulong coinCostMultiplier = 1;
	public bool immovable = false;
	public bool bigUnit = false;
	public bool countsAsUnit = true;
	public int playerNum = -1;
	public ulong scoreValue = 5;
	public List<BuffDebuff> activeEffects = new List<BuffDebuff>();

	private List<OnCollision> collisionCallbacks = new List<OnCollision>();
	public List<OnDeath> deathCallbacks = new List<OnDeath>();
	private Material normalMaterial;

	[HideInInspector]
	public GameObject shield;
	private static readonly Vector3 healthBarShift = new Vector3(40, -10, 0);
	static readonly Vector3 DEFAULT_MOVEMENT_VECTOR_ON_HIT = new Vector3(6, 0, 0);

	private Healthbar healthBar;

	void Awake(){
		sr = GetComponent<SpriteRenderer>();
		normalMaterial = sr.material;
	}

	public bool isPlayer = false;
	public OnDamage damageCallback;

	Color flashColor;
	public float maxhp;
	float hp;
	bool tookDamage = false;
	float accumulatedBackMovement = 0;

	void OnTriggerEnter2D(Collider2D collision){
		// The loop stops early if a callback deactivates this object.
		for (int i = 0; gameObject.activeInHierarchy && i < collisionCallbacks.Count; i++) {
			collisionCallbacks[i].Invoke(collision);
		}
	}

	void Update(){
		if (tookDamage) {
			// Each hit frame pushes the object +6 on x, and several hits in one frame count once
			// because tookDamage is a flag. The object then slides back at max(18, 3×remaining)
			// units per second. For example, 6 remaining slides back at 18 per second, about a
			// third of a second.
			transform.position += DEFAULT_MOVEMENT_VECTOR_ON_HIT;
			accumulatedBackMovement += DEFAULT_MOVEMENT_VECTOR_ON_HIT.x;
			tookDamage = false;
		}

		if (accumulatedBackMovement > 0) {
			transform.position -= new Vector3(Time.deltaTime * Mathf.Max(ACCUMULATION_DROP_CONSTANT, accumulatedBackMovement * 3), 0);
			accumulatedBackMovement -= Time.deltaTime * Mathf.Max(ACCUMULATION_DROP_CONSTANT, accumulatedBackMovement * 3);
		}

		if (lastDamageTime > 0) {
			sr.material.SetColor("_FlashColor", flashColor);
			// The flash fades from full toward 0 as lastDamageTime counts down. The ratio is
			// capped at 1, so a longer window holds full flash until 0.15 seconds remain.
			sr.material.SetFloat ("_FlashAmount",
				Mathf.SmoothStep (0, 1, Mathf.Min(lastDamageTime / DAMAGE_WHILE_FLASH_TIME, 1)));
			lastDamageTime -= Time.deltaTime;
			if (lastDamageTime <= 0) {
				sr.material = normalMaterial;
			}
		}

		if (isPlayer) {
			if (healthBar != null) {
				if (healthBar.isActiveAndEnabled) {
					// The bar follows the ship in screen space, offset by healthBarShift. Once the
					// bar deactivates itself, it is returned to the pool.
					healthBar.transform.position = Camera.main.WorldToScreenPoint (transform.position + healthBarShift);
				} else {
					IxnenexPoolManager.Return(healthBar.gameObject);
					healthBar = null;
				}
			}
		}

		// Iterating backwards lets RemoveAt drop ended buffs without skipping the next entry.
		for (int i = activeEffects.Count - 1; i >= 0; i--) {
			activeEffects[i].Progress(Time.deltaTime);
			if (activeEffects[i].ended) {
				activeEffects.RemoveAt(i);
			}
		}
	}

	public float getHp() {
		return hp;
	}

	public float getHpPercentage() {
		return hp / maxhp;
	}

	/// <summary>
	/// Both values shift by the same amount, so the gap between hp and maxhp is kept.
	/// </summary>
	public void AdjustHp(float amnt) {
		maxhp += amnt;
		hp += amnt;
	}

	void DefaultCollision(Collider2D collider) {
		
		// Objects that are not visible ignore hits, and the bullet is not consumed.
		if (!sr.isVisible) {
			return;
		}

		var proj = collider.transform.GetComponent<DamagingBullet>();
		if (proj != null && !proj.used) {
			proj.HitTarget (this);
			TakeDamage(proj.getDamage());
			// Kill rewards apply only when this object is dead after the hit and the bullet
			// carries a player index of 0 or more.
			if (proj.currentBullet != null && isDead && proj.currentBullet.p_playerNum > -1) {
				if (countsAsUnit) { 
					int shooterNum = proj.currentBullet.p_playerNum;
					//aggregate pickup mechanics
					if (Session.getInstance ().players [shooterNum].selectedPickups.Contains (PickupDescriptor.PICKUP_TYPE.VAMPIRE)) {	//heal all (slightly)
						MasterLevelManager.activeManager.HealAll(0.04f);
					}

					if (Session.getInstance ().players [shooterNum].selectedPickups.Contains (PickupDescriptor.PICKUP_TYPE.ASSASSIN)) {
						if(MasterLevelManager.activeManager.playerShips.Length > shooterNum && 
							MasterLevelManager.activeManager.playerShips[shooterNum] != null){
							Damageable pl = MasterLevelManager.activeManager.playerShips[shooterNum].GetComponent<Damageable>();
							// The Assassin pickup gives the shooter a 3-second speed buff of 0.2.
							// AddReplaceBuff refreshes the buff rather than stacking it.
							pl.AddReplaceBuff(BuffDebuff.TYPE.MOVESPEED_CHANGE_ASSASSIN, new BuffDebuff(BuffDebuff.TYPE.MOVESPEED_CHANGE_ASSASSIN, string.Empty, 3, new Dictionary<BuffDebuff.VALUE_TYPE, object>() { { BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY, 0.2f } }));
						}
					}
				}
			}
		} else {
			// A collider that is not a bullet but has a Damageable (such as a ramming ship) takes
			// 1 damage itself and gets a small explosion.
			var dyingVehicle = collider.GetComponent<Damageable>();
			if (dyingVehicle != null) {

				dyingVehicle.TakeDamage(1, triggerInvulnerability: true);
					var explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab,
						collider.transform.position, UIUtil.RandomAngle());
					explosion.transform.localScale = Vector3.one * 0.2f;
			}
		}
	}

	public void TakeDamage(float amount, bool triggerInvulnerability = true, bool move = true) {

		// Checks run in order. Invulnerability blocks everything. A shield absorbs one whole hit
		// and is consumed. The player's flash window blocks further hits. Dead objects ignore
		// damage.
		if (hasBuff (BuffDebuff.TYPE.INVULNERABLE)) {
			return;
		} else if (hasBuff (BuffDebuff.TYPE.SHIELDED)) {
			for (int i = 0; i < activeEffects.Count; i++) {
				if (activeEffects [i].buffType == BuffDebuff.TYPE.SHIELDED) {
					if (shield != null) {
						IxnenexPoolManager.Return(shield);
						shield = null;
					}
					activeEffects.RemoveAt (i);
					return;
				}
			}
		}
		// Passing triggerInvulnerability as false lets a hit through during the player's flash
		// window.
		if (isPlayer && lastDamageTime > 0 && triggerInvulnerability) {
			return;
		}
		if (isDead) {
			return;
		}

		if (!immovable && move) {
			tookDamage = true;
		}

		// This runs before pickup reduction, so it fires even when armor brings the damage to
		// zero.
		if(damageCallback != null){
			damageCallback();
		}
		if (damagedMaterial != null) {
			sr.material = damagedMaterial;
			lastDamageTime = DAMAGE_WHILE_FLASH_TIME;
			// On easy difficulty, the player's invulnerability window grows from 0.15 to 0.45
			// seconds.
			if (isPlayer && triggerInvulnerability)
			if (Session.getInstance ().difficultyMode == Session.DIFFICULTY_MODE.EASY) { lastDamageTime += 0.3f; }
			flashColor = Color.white;
		}

		if (hp > 0) {
			if(isPlayer) MasterLevelManager.activeManager.ReduceComboMeter();
			if (isPlayer && playerNum > -1 && playerNum < Session.getInstance ().currentPlayerAmount) {
				// The subtraction comes before the multiplication. With both pickups, 1 damage
				// becomes (1−0.1)×0.8 = 0.72, and the result is clamped at zero.
				if (Session.getInstance().players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.LIGHTLY_ARMORED)) {    //-0.1 damage taken
					amount -= 0.1f;
				}

				if (Session.getInstance().players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.HEAVILY_ARMORED)) {     //-20% damage taken
					amount *= 0.8f;
				}
			}
			if (amount < 0) {
				amount = 0;
			}

			hp -= amount;
			// A threshold of 0.1 means tiny leftover hp still counts as death. For non-players, a
			// kill adds score, shakes the camera (harder when maxhp > 15) and rolls for a coin
			// worth scoreValue × coinCostMultiplier.
			if (hp <= 0.1) {
				if (!isPlayer) {
					MasterLevelManager.activeManager.IncreaseScore (scoreValue);
					EffectDirector.activeDirector.camera.Shake(2, 0.2f, maxhp > 15);
					if (UnityEngine.Random.Range (0f, 1f) < coinDropChance) {
						MasterLevelManager.activeManager.SpawnCoin (transform.position, scoreValue * coinCostMultiplier);
					}
				}
				isDead = true;
				foreach (OnDeath callback in deathCallbacks) {
					callback.Invoke(gameObject);
				}
			} else if(isPlayer) {
				ShowHealthBar ();
			}
		}
	}

	void ShowHealthBar() {
		// The bar is created lazily and parented under the UI layer. Update later keeps it
		// positioned.
		if (healthBar == null) {
			var healthbar = IxnenexPoolManager.Create(EffectDirector.activeDirector.healthbarPrefab,
				transform.position, Quaternion.identity);
			healthbar.transform.SetParent(EffectDirector.activeDirector.uiEffectLayer.transform, false);
			this.healthBar = healthbar.GetComponent<Healthbar>();
		}
		
		healthBar.Show();
		healthBar.SetValue(getHpPercentage());
	}

	public bool isDead = false;
	/// <summary>
	/// Healing is ignored once dead and capped at maxhp. The green flash reuses lastDamageTime, so
	/// for a player it also opens the invulnerability window.
	/// </summary>
	public void Heal(float amount) {
		if (isDead) {
			return;
		}
		hp += amount;
		if (hp > maxhp) {
			hp = maxhp;
		}
		if (isPlayer) {
			ShowHealthBar ();
			var healedEffect = IxnenexPoolManager.Create(EffectDirector.activeDirector.healedEffect, transform.position, Quaternion.identity);
			healedEffect.transform.SetParent(transform);
		}
		if (damagedMaterial != null) {
			sr.material = damagedMaterial;
			lastDamageTime = DAMAGE_WHILE_FLASH_TIME;
			flashColor = Color.green;
		}
	}

	/// <summary>
	/// Called on each reuse. It restores full hp and leaves DefaultCollision as the only collision
	/// callback.
	/// </summary>
	public void Init() {
		accumulatedBackMovement = 0;
		isDead = false;
		activeEffects.Clear();
		deathCallbacks.Clear();
		collisionCallbacks.Clear();

		collisionCallbacks.Add(DefaultCollision);
		hp = maxhp;
	}

	public bool hasBuff(BuffDebuff.TYPE buffType) {
		for (int i = 0; i < activeEffects.Count; i++)
			if (activeEffects[i].buffType == buffType)
				return true;
		return false;
	}

	/// <summary>
	/// Replaces the first buff of the same type, or appends if none exists.
	/// </summary>
	public void AddReplaceBuff(BuffDebuff.TYPE buffType, BuffDebuff buffRecord) {
		for (int i = 0; i < activeEffects.Count; i++) {
			if (activeEffects [i].buffType == buffType) {
				activeEffects[i] = buffRecord;
				return;
			}
		}
		activeEffects.Add (buffRecord);
	}

	private void OnEnable() {
		// Only non-player objects that count as units are tracked. OnDisable mirrors this so the
		// counts follow active objects.
		if (!isPlayer && countsAsUnit) {
			if (bigUnit) {
				MasterLevelManager.activeManager.bigUnits++;
				Debug.Log("Big units: " + MasterLevelManager.activeManager.bigUnits);
			} else {
				MasterLevelManager.activeManager.smallUnits++;
			}
		}
	}

	private void OnDisable() {
		if (!isPlayer && countsAsUnit) {
			if (bigUnit) {
				MasterLevelManager.activeManager.bigUnits--;
				Debug.Log("Big units: " + MasterLevelManager.activeManager.bigUnits);
			} else {
				MasterLevelManager.activeManager.smallUnits--;
			}
		}
	}
}
