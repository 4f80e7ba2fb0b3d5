/*
 * Adjusts a player ship's health at Start from the difficulty and the selected pickups. On death
 * it slides the ship to the world origin and reports the death to the level events. Each frame it
 * spawns small random explosions around the ship while health is below 2. After death it also
 * shrinks the ship toward MIN_SCALE and jitters it vertically. Awake initialises the Damageable
 * before Start adjusts its health.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PlayerDeathHandler : MonoBehaviour {

    Damageable damageable;
    LevelEvents levelEventManager;

    const float DEATH_MOVEMENT_TIME = 1.2f;

    float lastExplosion;

    float deathTime;
    float DEATH_TIME_GOING_DOWN = 4;
    float MIN_SCALE = 0.1f;

    // Use this for initialization
    void Awake () {
        damageable = GetComponent<Damageable>();
        damageable.Init();
    }

    void Start() {
        levelEventManager = GameObject.Find("EventSystem").GetComponent<LevelEvents>();
        if (Session.getInstance().difficultyMode == Session.DIFFICULTY_MODE.EASY) {
            // On easy, maxhp 10 passes 5 to AdjustHp.
            damageable.AdjustHp(damageable.maxhp / 2);
        }
        if (Session.getInstance().players[damageable.playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_HP)) {
            damageable.AdjustHp(2);
        }

        if (Session.getInstance().players[damageable.playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP)) {
            // With maxhp 10 this passes -4, applied after any PLUS_HP bonus.
            damageable.AdjustHp(-damageable.maxhp * 0.4f);
        }

        // Registered in Start, so a death before Start runs does not reach OnDeath.
        damageable.deathCallbacks.Add(new Damageable.OnDeath(OnDeath));
    }

    public void OnDeath(GameObject player) {
        StartCoroutine(MoveTowardsCenter());
        levelEventManager.PlayerDied(player);
    }

    public IEnumerator MoveTowardsCenter() {
        Vector3 startingPos = transform.position;
        float t = 0;
        while (t < DEATH_MOVEMENT_TIME) {
            t += Time.deltaTime;
            // SmoothStep clamps its input, so t running past DEATH_MOVEMENT_TIME on the last frame
            // still gives 1.
            transform.position = Vector3.Lerp(startingPos, Vector3.zero, Mathf.SmoothStep(0, 1, t/DEATH_MOVEMENT_TIME));
            yield return null;
        }
        transform.position = Vector3.zero;
    }

    public void Update() {
        if (damageable.getHp() < 2) {
            lastExplosion -= Time.deltaTime;
            // lastExplosion starts at 0, so the first low-health frame spawns an explosion;
            // resetting to 0.25 then gives about four per second.
            if (lastExplosion < 0.01f) {
                // The integer Random.Range excludes its maximum, so offsets are whole units from
                // -12 to 11.
                GameObject myExplosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.silentExplosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                float scale = transform.localScale.x * Random.Range(.1f, .15f);
                myExplosion.transform.localScale = new Vector3(scale, scale);
                lastExplosion = 0.25f;
            }
        }

        if (damageable.isDead) {
            deathTime += Time.deltaTime;
            // For example, 2 seconds after death the scale is 1 - 2/4 = 0.5; from 3.6 seconds on
            // it stays at 0.1.
            float scale = Mathf.Max(MIN_SCALE, 1 - (deathTime / DEATH_TIME_GOING_DOWN));
            transform.localScale = new Vector3(scale, scale);
            // The two-argument Vector3 sets z to 0, and the integer jitter runs from -5 to 4 units
            // per second.
            transform.position = new Vector3(transform.position.x, transform.position.y + Random.Range(-5, 5) * Time.deltaTime);
        }
    }
}
