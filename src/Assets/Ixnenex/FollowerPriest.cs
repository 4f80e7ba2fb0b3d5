/*
 * Ally component whose special sends a single orb to heal the living ally with the lowest hp. The
 * special is registered as the player's priestSpecialCharged callback in Start and cleared in
 * OnDisable. Candidates come from the owner's allies and, with more than one player, the other
 * player's; anyone at 99% health or more is skipped. HealRoutine grows the orb on the priest,
 * flies it to the target and calls Heal. A fully unlocked priest also switches on an extra gun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FollowerPriest : MonoBehaviour {
    ShipControls owner;
    MasterLevelManager manager;
    public GameObject orb;
    public BurstGun advancedGun;
    // Состояния орба - Появление - перелет - исчезновение
    const float ORB_SCALE_TIME = 0.5f;
    const float ORB_FLY_TIME = 0.5f;

    void Start () {
        owner = GetComponent<ShipVisuals>().sc;
        Session.getInstance().bulletProgresses[owner.playerNum].priestSpecialCharged = PriestSpecial;
        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.ALLIGATOR_PRIEST] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL) {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.ALLIGATOR_PRIEST);
        }
    }

    public void PriestSpecial() {
        if (!isActiveAndEnabled) {
            return;
        }
        // Selection compares absolute hp, not percentage, so an ally at 40 of 400 hp is chosen
        // over one at 50 of 60.
        List<Damageable> targets = manager.allies[owner.playerNum];
        Damageable mostAilingFriendly = null;
        foreach(var friendly in targets) {
            if (!friendly.isDead) {
                if (mostAilingFriendly == null || friendly.getHp() < mostAilingFriendly.getHp()) {
                    if (friendly.getHpPercentage() < 0.99f) {
                        mostAilingFriendly = friendly;
                    }
                }
            }
        }

        // Player 0 looks at player 1's allies, and any other player number looks at player 0's.
        if (manager.session.currentPlayerAmount > 1) {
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
            StartCoroutine(HealRoutine(mostAilingFriendly));
        }
    }

    /// <summary>
    /// Uses the single orb field, shown at the start and hidden at the end.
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
            // If the target is destroyed mid-flight the loop stops, and no heal is applied.
            if (targetObject == null) {
                break;
            }
            orb.transform.position = Vector3.Lerp(transform.position, targetObject.transform.position, t / ORB_FLY_TIME);
            t += Time.deltaTime;
            yield return null;
        } while (t < ORB_FLY_TIME);
        if (targetObject != null) {
            // Example: with a heal bonus of 1.2, the PRIEST_PLUS_HEALS pickup gives Heal(0.9) and
            // the default gives Heal(0.6).
            if (Session.getInstance().players[owner.playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PRIEST_PLUS_HEALS)) {
                targetObject.Heal(0.75f * Session.getInstance().GetHealBonus());
            } else {
                targetObject.Heal(0.5f * Session.getInstance().GetHealBonus());
            }
        }
        orb.gameObject.SetActive(false);
    }

    void OnDisable() {
        // Hides the orb if the object was deactivated mid-heal, since the stopped coroutine never
        // reaches its own SetActive(false).
        if (enabled && orb.gameObject != null && orb.activeInHierarchy) { 
            orb.gameObject.SetActive(false);
        }
        Session.getInstance().bulletProgresses[owner.playerNum].priestSpecialCharged = null;
    }
}
