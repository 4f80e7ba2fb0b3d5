/*
 * Ally component that reports one charge hit per second of activity and shields the weakest
 * eligible ally when its special fires. Start registers GirlSpecial as the player's
 * girlSpecialCharged callback, and OnDisable clears it. GirlSpecial scans the owner's allies, and
 * in multiplayer the other player's too. HealRoutine then grows the orb on the follower, flies it
 * to the chosen ally, and attaches a SHIELDED buff with a pooled shield effect. A fully unlocked
 * ally also switches on an extra gun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FollowerGirl : MonoBehaviour {
    private ShipControls owner;
    MasterLevelManager manager;
    public GameObject orb;
    public BurstGun advancedGun;

    const float ORB_SCALE_TIME = 0.5f;
    const float ORB_FLY_TIME = 0.5f;

    void Start () {
        owner = GetComponent<ShipVisuals>().sc;
        Session.getInstance().bulletProgresses[owner.playerNum].girlSpecialCharged = GirlSpecial;
        // With the GIRL_RELOAD_TIME pickup, Update adds 1.25 seconds of charge per real second
        // instead of 1.
        fastCharge = Session.getInstance().players[owner.playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.GIRL_RELOAD_TIME);
        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
        // The extra gun is switched on and registered only when this ally's unlock status is
        // KNOW_ALL.
        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.UNKILLABLE_GIRL] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL) {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.UNKILLABLE_GIRL);
        }
    }

    float lastCharge;
    bool fastCharge;
	void Update () {
        if (isActiveAndEnabled) {
            // Example: with fastCharge each frame adds deltaTime times 1.25, so a hit is reported
            // about every 0.8 seconds instead of every second.
            lastCharge += Time.deltaTime;
            if (fastCharge) {
                lastCharge += Time.deltaTime / 4f;
            }
            if (lastCharge > 1f) {
                // Subtracting 1 instead of resetting to 0 keeps the overshoot, so the hit rate
                // doesn't depend on frame length.
                lastCharge--;
                Session.getInstance().bulletProgresses[owner.playerNum].AddGirlHit();
            }
        }
    }

    public void GirlSpecial() {
        if (!isActiveAndEnabled) {
            return;
        }

        // Picks the living ally with the lowest absolute hp. Anyone already shielded,
        // invulnerable, or at 99% health or more is skipped.
        List<Damageable> targets = manager.allies[owner.playerNum];
        Damageable mostAilingFriendly = null;
        foreach (var friendly in targets) {
            if (!friendly.isDead) {
                if (mostAilingFriendly == null || friendly.getHp() < mostAilingFriendly.getHp()) {
                    if (!friendly.hasBuff(BuffDebuff.TYPE.SHIELDED) && !friendly.hasBuff(BuffDebuff.TYPE.INVULNERABLE) && friendly.getHpPercentage() < 0.99f) {
                        mostAilingFriendly = friendly;
                    }
                }
            }
        }

        // With more than one player the other player's allies compete too. Player 0 looks at list
        // 1, and any other player number looks at list 0.
        if (manager.session.currentPlayerAmount > 1) {
            targets = manager.allies[owner.playerNum == 0 ? 1 : 0];
            foreach (var friendly in targets) {
                if (!friendly.isDead) {
                    if (mostAilingFriendly == null || friendly.getHp() < mostAilingFriendly.getHp()) {
                        if (!friendly.hasBuff(BuffDebuff.TYPE.SHIELDED) && !friendly.hasBuff(BuffDebuff.TYPE.INVULNERABLE) && friendly.getHpPercentage() < 0.99f) {
                            mostAilingFriendly = friendly;
                        }
                    }
                }
            }
        }
        // When nobody qualifies, no routine starts.
        if (mostAilingFriendly != null) {
            StartCoroutine(HealRoutine(mostAilingFriendly));
        }
    }

    /// <summary>
    /// Phase one scales the orb from zero to full over ORB_SCALE_TIME while pinning it to the
    /// follower. Phase two lerps it toward the target over ORB_FLY_TIME, tracking both ends as they
    /// move.
    /// </summary>
    IEnumerator HealRoutine(Damageable targetObject) {
        orb.gameObject.SetActive(true);
        orb.transform.parent = gameObject.transform.parent;
        orb.transform.position = transform.position;
        orb.transform.localScale = Vector3.zero;
        float t = 0f;
        do {
            orb.transform.position = transform.position;
            t += Time.deltaTime;
            orb.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t / ORB_SCALE_TIME);
            yield return null;
        } while (t < ORB_SCALE_TIME);
        t = 0f;
        do {
            // A destroyed target ends the flight early, and no shield is given. Unity's overloaded
            // null check catches destroyed objects.
            if (targetObject == null) {
                break;
            }
            orb.transform.position = Vector3.Lerp(transform.position, targetObject.transform.position, t / ORB_FLY_TIME);
            t += Time.deltaTime;
            yield return null;
        } while (t < ORB_FLY_TIME);
        if (targetObject != null) {
            // The buff time of -1 means BuffDebuff.Progress never ends it. The pooled effect is
            // parented to the target, centred on it with its own z kept, and stored in
            // target.shield.
            targetObject.AddReplaceBuff(BuffDebuff.TYPE.SHIELDED, new BuffDebuff(BuffDebuff.TYPE.SHIELDED, "", -1f, null));
            GameObject shieldEffect = IxnenexPoolManager.Create(EffectDirector.activeDirector.shieldEffect, transform.position,
                                                                 Quaternion.identity);
            shieldEffect.transform.SetParent(targetObject.transform);
            shieldEffect.transform.localPosition = new Vector3(0f, 0f, shieldEffect.transform.localPosition.z);
            targetObject.shield = shieldEffect;
        }
        orb.gameObject.SetActive(false);
    }

    void OnDisable() {
        // Hides the orb if the object was deactivated mid-heal, since the stopped coroutine never
        // reaches its own SetActive(false).
        if (enabled && orb.gameObject != null && orb.activeInHierarchy) {
            orb.gameObject.SetActive(false);
        }
        Session.getInstance().bulletProgresses[owner.playerNum].girlSpecialCharged = null;
    }
}
