/*
 * Ally component whose special fires a pooled heal projectile at the living ally with the lowest
 * hp below 99% health. The special is registered as the player's owlSpecialCharged callback. The
 * owner's allies are scanned, skipping the owl itself, and in multiplayer the other player's
 * allies are scanned too. Each call starts its own HealRoutine, so several projectiles can be in
 * flight. They are tracked in healProjectiles so OnDisable can return them. A fully unlocked owl
 * also switches on an extra gun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// То же самое, только сова.
/// </summary>
public class FollowerOwl : MonoBehaviour {
    ShipControls owner;
    MasterLevelManager manager;
    public GameObject healPrefab;
    public BurstGun advancedGun;

    /// <summary>
    /// The projectile grows in 0.1 seconds and flies for 0.25, so a heal lands roughly 0.35 seconds
    /// after the special.
    /// </summary>
    const float ORB_SCALE_TIME = 0.1f;
    const float ORB_FLY_TIME = 0.25f;
    List<GameObject> healProjectiles = new List<GameObject>();

    void Start () {
        owner = GetComponent<ShipVisuals>().sc;
        Session.getInstance().bulletProgresses[owner.playerNum].owlSpecialCharged = OwlSpecial;
        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL) {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.OWL_BRUTE);
        }
    }

    public void OwlSpecial() {
        if (!isActiveAndEnabled) {
            return;
        }
        List<Damageable> targets = manager.allies[owner.playerNum];
        Damageable mostAilingFriendly = null;
        foreach (var friendly in targets) {
            if (!friendly.isDead) {
                if (mostAilingFriendly == null || friendly.getHp() < mostAilingFriendly.getHp()) {
                    // The owl's own object is excluded only in the owner's list. No shielded or
                    // invulnerable filter applies here.
                    if (friendly.gameObject != gameObject && friendly.getHpPercentage() < 0.99f) {
                        mostAilingFriendly = friendly;
                    }
                }
            }
        }

        if (manager.session.currentPlayerAmount > 1) {
            // Player 0 looks at list 1, and any other player number looks at list 0.
            targets = manager.allies[owner.playerNum == 0 ? 1 : 0];
            foreach (var friendly in targets) {
                if (!friendly.isDead) {
                    if (mostAilingFriendly == null || friendly.getHp() < mostAilingFriendly.getHp()) {
                        if (friendly.getHpPercentage() < 0.99f) {
                            mostAilingFriendly = friendly;
                        }
                    }
                }
            }
        }
        if (mostAilingFriendly != null) {
            Debug.Log("Starting heal routine!");
            StartCoroutine(HealRoutine(mostAilingFriendly));
        }
    }

    IEnumerator HealRoutine(Damageable targetObject) {
        // Each heal takes its own pooled projectile, so overlapping heals never share one object.
        GameObject healProjectile = IxnenexPoolManager.Create(healPrefab, transform.position, Quaternion.identity);
        healProjectiles.Add(healProjectile);
        healProjectile.transform.localScale = Vector3.zero;
        float t = 0f;
        do {
            healProjectile.transform.position = transform.position;
            t += Time.deltaTime;
            healProjectile.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t / ORB_SCALE_TIME);
            yield return null;
        } while (t < ORB_SCALE_TIME);
        t = 0f;
        do {
            // A destroyed target stops the flight, and no heal is applied.
            if (targetObject == null) {
                break;
            }
            healProjectile.transform.position = Vector3.Lerp(transform.position, targetObject.transform.position, t / ORB_FLY_TIME);
            t += Time.deltaTime;
            yield return null;
        } while (t < ORB_FLY_TIME);
        if (targetObject != null) { //каждый хил как прокачка владельца
            // Heal is 0.03 times the session damage modifier for OWL_BRUTE, times 1.25 with
            // OWL_HEAL_BOOST. For example, modifier 2 with the pickup gives Heal(0.075).
            float healCoeff = 0.03f * Session.getInstance().getDamageModifiers(owner.playerNum, AllyDescriptor.AType.OWL_BRUTE);
            if (Session.getInstance().players[owner.playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.OWL_HEAL_BOOST)) {
                healCoeff *= 1.25f;
            }
            targetObject.Heal(healCoeff);
        }
        // Reached whether or not the target still exists, so a finished projectile always leaves
        // the list and goes back to the pool.
        healProjectiles.Remove(healProjectile);
        IxnenexPoolManager.Return(healProjectile);
    }

    void OnDisable() {
        // Deactivating the game object stops its coroutines, so projectiles still in flight never
        // reach the end of HealRoutine and are returned here instead.
        if (enabled) {
            foreach (var healProjectile in healProjectiles) {
                IxnenexPoolManager.Return(healProjectile);
            }
            healProjectiles.Clear();
        }
        Session.getInstance().bulletProgresses[owner.playerNum].owlSpecialCharged = null;
    }
}
