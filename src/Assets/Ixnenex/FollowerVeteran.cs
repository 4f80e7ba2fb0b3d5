/*
 * Registers VeteranSpecial as the owning player's veteran special callback in the session at
 * Start, and activates the advanced gun only when the ally's unlock status is KNOW_ALL. The
 * callback starts the salvo shot routine and plays the charged sound, but it does nothing while
 * the component is inactive or its Damageable reports the ship dead.
 */
using UnityEngine;

public class FollowerVeteran : MonoBehaviour {

    private ShipControls owner;
    private MasterLevelManager manager;
    private Damageable d;

    public AudioClip specialCharged;

    public BurstGun advancedGun;

    public UbhShotCtrl salvo;

    // Use this for initialization
    void Start () {
        owner = GetComponent<ShipVisuals>().sc;
        d = GetComponent<Damageable>();
        Session.getInstance().bulletProgresses[owner.playerNum].veteranSpecialCharged = new BulletProgressHolder.SpecialCharged(VeteranSpecial);
        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.HUMAN_VETERAN] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.HUMAN_VETERAN);
        }
    }

    public void VeteranSpecial() {
        if (!isActiveAndEnabled || d.isDead)
        {
            return;
        }
        salvo.StartShotRoutine();
        MusicHandler.currentHandler.PlayAudio(specialCharged, 1, 1, 1, true, false);
    }
}
