/*
 * Registers weapon prefabs at Awake into a lookup by weapon type, plus a droppable list filtered
 * by the session's unlock level. It creates pooled pickups with a tooltip instantiated under
 * uiParent, wiring each pickup to a callback: EquipWeapon, BonusPicked or one supplied by the
 * caller. EquipWeapon replaces a ship's weapons. BonusPicked lets each player collect one bonus
 * per level, tracked in MasterLevelManager. CreatePossiblePickupList builds, shuffles and trims
 * the bonus choices that CreateLevelAwardPrefab then draws from.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class BonusHandler : MonoBehaviour
{
    public GameObject[] normalWeapons;

    //list only in which player bonus is still available -> can be picked up
    public bool[] bonusAvailable;
    public GameObject[] bulletWeapons;
    public GameObject[] laserWeapons;
    public GameObject bulletWeaponPrefab;
    public GameObject[] allyPrefabs;

    [HideInInspector]
    private Dictionary<WeaponDescriptor.WEAPON_TYPE, GameObject> allWeapons;
    /// <summary>
    /// Awake appends to whatever the inspector already holds here.
    /// </summary>
    public List<GameObject> droppableWeapons;

    public GameObject levelAwardPrefab;
    public GameObject levelAwardPrefabBlue;
    public GameObject levelAwardPrefabGreen;
    public GameObject levelAwardPrefabPink;
    public GameObject levelAwardPrefabYellow;

    public PickupTooltipUI pickupUIPrefabWeapon;
    public PickupTooltipUI pickupUIPrefabBonus;
    public Transform uiParent;

    /// <summary>
    /// Set by the type-based EquipWeapon overload so the heal in the prefab overload is skipped for
    /// that one equip; the prefab overload then clears it.
    /// </summary>
    private bool skipSpecialEquip = false;

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so weapon types must be distinct across
    /// normalWeapons, bulletWeapons and laserWeapons. A weapon with no WEAPON_DATA entry is always
    /// droppable. One whose requiredUnlockable is above the session's current level is registered
    /// but not droppable.
    /// </summary>
    private void addToDroppable(GameObject obj){
        WeaponDescriptor.WEAPON_TYPE wType = obj.GetComponent<WeaponRegistrator>().wType;
        allWeapons.Add(wType, obj);
        bool addToList = true;
        if (WeaponDescriptor.WEAPON_DATA.ContainsKey(wType)){
            if (WeaponDescriptor.WEAPON_DATA[wType].requiredUnlockable > Session.getInstance().currentUnlockableType){
                addToList = false;
            }
        }
        if (addToList)
        {
            droppableWeapons.Add(obj);
        }
    }

    void Awake()
    {
        // One flag per player, all starting true.
        bonusAvailable = new bool[Session.getInstance().currentPlayerAmount];
        for (int i = 0; i < bonusAvailable.Length; i++)
        {
            bonusAvailable[i] = true;
        }

        allWeapons = new Dictionary<WeaponDescriptor.WEAPON_TYPE, GameObject>();
        for (int i = 0; i < normalWeapons.Length; i++)
        {
            allWeapons.Add(normalWeapons[i].GetComponent<WeaponRegistrator>().wType, normalWeapons[i]);
        }

        for (int i = 0; i < bulletWeapons.Length; i++)
        {
            addToDroppable(bulletWeapons[i]);
        }
        for (int i = 0; i < laserWeapons.Length; i++)
        {
            addToDroppable(laserWeapons[i]);
        }
    }

    void Update()
    {
    }

    public GameObject CreateRandomWeaponPickup(float x, float y)
    {
        // Needs at least one droppable weapon: with an empty list, index 0 is out of range.
        int rI = Random.Range(0, droppableWeapons.Count);
        GameObject gO = droppableWeapons[rI];
        // The pickup body is always bulletWeaponPrefab. The chosen weapon prefab only travels as
        // the payload handed to EquipWeapon.
        GameObject pickupObject = IxnenexPoolManager.Create(bulletWeaponPrefab, new Vector3(x, y, 0), Quaternion.identity);    
        // Tooltips are made with Instantiate, not through IxnenexPoolManager.
        PickupTooltipUI pT = Instantiate(pickupUIPrefabWeapon, uiParent);
        pickupObject.GetComponent<WeaponPickup>().Init(EquipWeapon, gO, pT,gO.GetComponent<WeaponRegistrator>().wName ,true, false);
        return pickupObject;
    }

    public GameObject CreateAllyPickup(int allyIndex, float x, float y, WeaponPickup.OnObjectPickup allyUnlockCallback)
    {
        GameObject gO = allyPrefabs[allyIndex];
        GameObject pickupObject = IxnenexPoolManager.Create(gO, new Vector3(x, y, 0), Quaternion.identity);
        PickupTooltipUI pT = Instantiate(pickupUIPrefabWeapon, uiParent);
        // The pooled pickup itself is passed as the payload to the caller's callback.
        pickupObject.GetComponent<WeaponPickup>().Init(allyUnlockCallback, pickupObject, pT, TranslationHandler.Translate("rescue_ally"), false, false);
        return pickupObject;
    }

    public void CreateGameEndingPrefab(string desc, float x, float y, WeaponPickup.OnObjectPickup pickupEffect){
        GameObject gO = levelAwardPrefab;
        GameObject pickupObject = IxnenexPoolManager.Create(gO, new Vector3(x, y, 0), Quaternion.identity);
        PickupTooltipUI pT = Instantiate(pickupUIPrefabBonus, uiParent);
        pickupObject.GetComponent<WeaponPickup>().Init(pickupEffect, pickupObject, pT, TranslationHandler.Translate(desc), false, true);
    }

    /// <summary>
    /// The chosen type is removed from the shared list, so repeated calls with the same list draw
    /// different entries. An empty list creates nothing. A colour outside the four cases keeps
    /// levelAwardPrefab.
    /// </summary>
    public void CreateLevelAwardPrefab(float x, float y, ref List<PickupDescriptor.PICKUP_TYPE> possiblePickups){
        GameObject gO = levelAwardPrefab;
        if (possiblePickups.Count > 0)
        {
            int rI = Random.Range(0, possiblePickups.Count);
            PickupDescriptor.PICKUP_TYPE pType = possiblePickups[rI];
            switch (PickupDescriptor.BONUS_LIST[pType].pColor)
            {
                case PickupDescriptor.PICKUP_COLOR.BLUE:
                    gO = levelAwardPrefabBlue;
                    break;
                case PickupDescriptor.PICKUP_COLOR.GREEN:
                    gO = levelAwardPrefabGreen;
                    break;
                case PickupDescriptor.PICKUP_COLOR.PINK:
                    gO = levelAwardPrefabPink;
                    break;
                case PickupDescriptor.PICKUP_COLOR.YELLOW:
                    gO = levelAwardPrefabYellow;
                    break;
            }

            GameObject pickupObject = IxnenexPoolManager.Create(gO, new Vector3(x, y, 0), Quaternion.identity);
            PickupTooltipUI pT = Instantiate(pickupUIPrefabBonus, uiParent);
            possiblePickups.RemoveAt(rI);

            pickupObject.GetComponent<BonusPickup>().activePickup = PickupDescriptor.BONUS_LIST[pType];
            pickupObject.GetComponent<WeaponPickup>().Init(BonusPicked, pickupObject, pT, TranslationHandler.Translate(PickupDescriptor.BONUS_LIST[pType].name) + " : " +TranslationHandler.Translate(PickupDescriptor.BONUS_LIST[pType].desc),false, true);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException if wType was never registered in Awake.
    /// </summary>
    public void EquipWeapon(WeaponDescriptor.WEAPON_TYPE wType, ShipControls weaponOwner) {
        Debug.Log("Equip weapon prefab:" + wType + "wOwner: "+ weaponOwner + "CNT:"+allWeapons.Count);
        skipSpecialEquip = true;
        EquipWeapon(allWeapons[wType], weaponOwner);
        
    }

    public bool EquipWeapon(GameObject weaponPrefab, ShipControls bonusOwner)
    {
        if (weaponPrefab != null && weaponPrefab.transform != null && weaponPrefab.gameObject != null)
        {
            // Existing weapons are cleared before the new instance is parented under the ship.
            bonusOwner.ClearWeapons();
            GameObject newgO = Instantiate(weaponPrefab, bonusOwner.gameObject.transform);
            newgO.GetComponent<WeaponRegistrator>().Init(bonusOwner, bonusOwner.GetComponent<Damageable>(), AllyDescriptor.AType.PLAYER);
            // Heals everyone by 1 when the UNKILLABLE_GIRL ally status is at least KNOW_MORE,
            // unless this equip came through the type-based overload. Either path through else
            // leaves the flag false for the next call.
            if ((!skipSpecialEquip) && (Session.getInstance().allyUnlockStatus[(byte)AllyDescriptor.AType.UNKILLABLE_GIRL] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE)){
                MasterLevelManager.activeManager.HealAll(1);
            }else {
                skipSpecialEquip = false;
            }
            return true;
        }
        // A null prefab changes nothing and reports false.
        return false;
    }

    /// <summary>
    /// Only the first bonus per player succeeds. Once pickupCollected is set, later calls return
    /// false and the pickup callback gets that result.
    /// </summary>
    public bool BonusPicked(GameObject bonusPrefab, ShipControls bonusOwner)
    {
        if (!MasterLevelManager.activeManager.pickupCollected[bonusOwner.playerNum])
        {
            MasterLevelManager.activeManager.pickupCollected[bonusOwner.playerNum] = true;
            bonusAvailable[bonusOwner.playerNum] = false;
            Session session = Session.getInstance();
            session.AddPickUp(bonusOwner.playerNum, bonusPrefab.GetComponent<BonusPickup>().activePickup.type);
            return true;
        }
        return false;
    }

    public void LoadScene(string sceneName)
    {
        MasterLevelManager.activeManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Shows the fade object, waits two seconds, saves the session, then loads the next scene. A
    /// levelNum above 1 clears gameInProgress and goes to the closing scene.
    /// </summary>
    public IEnumerator GoToNextLevel()
    {
        MasterLevelManager.activeManager.eventManager.autoFade.gameObject.SetActive(true);
        yield return new WaitForSeconds(2);
        Session.getInstance().Save();
        Session session = Session.getInstance();
        if (session.levelNum > 1)
        {
            session.gameInProgress = false;
            LoadScene("ThankYouForPlayingDemoScene");
        }
        else {
            LoadScene("BattleScene");
        }
    }

    /// <summary>
    /// Adds each type the player has not yet selected, whose unlockable is within the session's
    /// current level, and whose dependency is NONE or already selected. The target list is not
    /// checked, so a type both players qualify for is added twice.
    /// </summary>
    void AddUnselected(int pnum, List<PickupDescriptor.PICKUP_TYPE> parentList, ref List<PickupDescriptor.PICKUP_TYPE> list)
    {
        Session session = Session.getInstance();
        for (int i = 0; i < parentList.Count; i++)
        {
            if ((!session.players[pnum].selectedPickups.Contains(parentList[i])) && (PickupDescriptor.BONUS_LIST[parentList[i]].unlockable <= session.currentUnlockableType))
            {
                if ((PickupDescriptor.BONUS_LIST[parentList[i]].dependency == PickupDescriptor.PICKUP_TYPE.NONE) ||
                    (session.players[pnum].selectedPickups.Contains(PickupDescriptor.BONUS_LIST[parentList[i]].dependency)))
                {
                    list.Add(parentList[i]);
                }

            }
        }
    }

    /// <summary>
    /// Basic bonuses are always considered, plus one extra group for each listed ally the player
    /// currently has.
    /// </summary>
    void CheckAddToList(int pNum, ref List<PickupDescriptor.PICKUP_TYPE> list) { 

        Session session = Session.getInstance();

        AddUnselected(pNum, PickupDescriptor.BASIC_BONUSES, ref list);

        if (session.players[pNum].currentAllies.Contains(AllyDescriptor.AType.GENTLEMAN_SNAKE))
            AddUnselected(pNum, PickupDescriptor.SNAKE_BONUSES, ref list);

        if (session.players[pNum].currentAllies.Contains(AllyDescriptor.AType.ALLIGATOR_PRIEST))
            AddUnselected(pNum, PickupDescriptor.PRIEST_BONUSES, ref list);

        if (session.players[pNum].currentAllies.Contains(AllyDescriptor.AType.HUMAN_VETERAN))
            AddUnselected(pNum, PickupDescriptor.VETERAN_BONUSES, ref list);

        if (session.players[pNum].currentAllies.Contains(AllyDescriptor.AType.OXELG_SAMURAI))
            AddUnselected(pNum, PickupDescriptor.OXELG_BONUSES, ref list);

        if (session.players[pNum].currentAllies.Contains(AllyDescriptor.AType.OWL_BRUTE))
            AddUnselected(pNum, PickupDescriptor.OWL_BONUSES, ref list);

        if (session.players[pNum].currentAllies.Contains(AllyDescriptor.AType.UNKILLABLE_GIRL))
            AddUnselected(pNum, PickupDescriptor.GIRL_BONUSES, ref list);
    }

    /// <summary>
    /// Player 0 is always included; player 1 only when there is more than one player.
    /// </summary>
    internal List<PickupDescriptor.PICKUP_TYPE> CreatePossiblePickupList(int amount)
    {
        List<PickupDescriptor.PICKUP_TYPE> list = new List<PickupDescriptor.PICKUP_TYPE>();

        Session session = Session.getInstance();
        CheckAddToList(0, ref list);
        if (session.currentPlayerAmount > 1)
            CheckAddToList(1, ref list);

        // Fisher–Yates shuffle: position i is swapped with a random index from i to Count-1, since
        // the int Random.Range excludes its maximum.
        for (int i = 0; i < list.Count; i++)
        {
            PickupDescriptor.PICKUP_TYPE p = list[i];
            int rIndex = Random.Range(i, list.Count);

            list[i] = list[rIndex];
            list[rIndex] = p;
        }
        // Example: seven candidates with amount 3 keep the first three shuffled entries.
        if (list.Count > amount)
        {
            list.RemoveRange(amount, (list.Count - amount));
        }
        return list;
    }
}
