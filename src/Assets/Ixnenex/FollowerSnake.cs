/*
 * Registers a snake special-attack callback in the session's bullet progress for the owning
 * player. When that callback fires while the component is active, it spawns a pooled special
 * bullet and pauses the burst guns for 1.5 seconds. Start must run before the callback can be
 * called, because it resolves the owner through ShipVisuals before storing the delegate; OnDisable
 * clears the delegate again. The advanced gun is switched on only when the session lists this
 * ally's unlock status as KNOW_ALL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FollowerSnake : MonoBehaviour {

    private ShipControls owner;
    private MasterLevelManager manager;

    public GameObject specialBulletPrefab;
    public BurstGun burstGun;

    public BurstGun advancedGun;

    // Use this for initialization
    void Start () {
        owner = GetComponent<ShipVisuals>().sc;
        Session.getInstance().bulletProgresses[owner.playerNum].snakeSpecialCharged = new BulletProgressHolder.SpecialCharged(SnakeSpecial);
        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.GENTLEMAN_SNAKE);
        }

    }

    /// <summary>
    /// Guns come back on only if this component is still active after the wait. The advanced gun is
    /// touched only while it is active in the hierarchy.
    /// </summary>
    IEnumerator DisableGun()
    {
        burstGun.canShoot = false;
        if (advancedGun.gameObject.activeInHierarchy)
        {
            advancedGun.canShoot = false;
        }
        yield return new WaitForSeconds(1.5f);
        if (isActiveAndEnabled)
        {
            burstGun.canShoot = true;
            if (advancedGun.gameObject.activeInHierarchy)
            {
                advancedGun.canShoot = true;
            }
        }
    }

    public void SnakeSpecial() {
        if (!isActiveAndEnabled)
        {
            return;
        }
        Debug.Log("Calling snake special!");
        GameObject specialAttack = IxnenexPoolManager.Create(specialBulletPrefab, transform.position, transform.rotation);
        // The bullet gets this transform and the owner's player number.
        specialAttack.GetComponent<SnakeSpecialBullet>().Init(transform,owner.playerNum);
        StartCoroutine(DisableGun());
    }

    private void OnDisable()
    {
        Session.getInstance().bulletProgresses[owner.playerNum].snakeSpecialCharged = null;
    }
}
