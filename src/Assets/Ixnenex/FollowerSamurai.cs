/*
 * Ally component whose special fires the salvo shot pattern and plays the charged sound. The
 * special is registered in Start as the player's xelgSpecialCharged callback. It does nothing
 * while the samurai is inactive or dead. A fully unlocked samurai also switches on an extra gun.
 */
using UnityEngine;


public class FollowerSamurai : MonoBehaviour {
    ShipControls owner;
    MasterLevelManager manager;
    Damageable d;
    public AudioClip specialCharged;
    public BurstGun advancedGun;
    public UbhShotCtrl salvo;

	// Use this for initialization
	void Start () {
        owner = GetComponent<ShipVisuals>().sc;
        // d is cached before the callback is registered, so OxelgSpecial can always read it for
        // the dead check.
        d = GetComponent<Damageable>();
        Session.getInstance().bulletProgresses[owner.playerNum].xelgSpecialCharged = OxelgSpecial;
        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.OXELG_SAMURAI] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL) {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.OXELG_SAMURAI);
        }
    }

    public void OxelgSpecial() {
        if (!isActiveAndEnabled || d.isDead) {
            return;
        }
        Debug.Log("OXELG!");
        salvo.StartShotRoutine();
        MusicHandler.currentHandler.PlayAudio(specialCharged, 1f, 1f, 1f, true, false);
	}
}
