/*
 * Static table that links each playable ship type to its name and description language keys and to
 * the weapon it starts with.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipDescriptor
{
    public enum SHIP_TYPE
    {
        NONE = 0,
        BASIC,
        BASIC_ALTERNATIVE,
        SHIP_THREE,
        SHIP_FOUR,
        SHIP_FIVE,
        SHIP_SIX,

        /// <summary>
        /// Amount follows SHIP_SIX, so it equals 7, the count of the values above it.
        /// </summary>
        Amount
    }
    public string name;
    public string desc;
    private SHIP_TYPE sType;
    public WeaponDescriptor.WEAPON_TYPE defaultWeapon;
    /// <summary>
    /// NONE and Amount have no entry, so indexing with them throws KeyNotFoundException; for
    /// example, SHIP_FOUR starts with PLAYER_BASIC_SHOTGUN.
    /// </summary>
    public static Dictionary<SHIP_TYPE, ShipDescriptor> GAME_SHIPS = new Dictionary<SHIP_TYPE, ShipDescriptor>()
    {
        {SHIP_TYPE.BASIC, new ShipDescriptor(SHIP_TYPE.BASIC,"basic_ship_name","basic_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL)},
        {SHIP_TYPE.BASIC_ALTERNATIVE, new ShipDescriptor(SHIP_TYPE.BASIC_ALTERNATIVE,"second_ship_name","second_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_HEAVY)},
        {SHIP_TYPE.SHIP_THREE, new ShipDescriptor(SHIP_TYPE.SHIP_THREE,"third_ship_name","third_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_BLASTER)},
        {SHIP_TYPE.SHIP_FOUR, new ShipDescriptor(SHIP_TYPE.SHIP_FOUR,"fourth_ship_name","fourth_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_BASIC_SHOTGUN)},
        {SHIP_TYPE.SHIP_FIVE, new ShipDescriptor(SHIP_TYPE.SHIP_FIVE,"fifth_ship_name","fifth_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_SINGUN)},
        {SHIP_TYPE.SHIP_SIX, new ShipDescriptor(SHIP_TYPE.SHIP_SIX,"sixth_ship_name","sixth_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_MEGAGUN)},
    };

    /// <summary>
    /// name and desc hold language keys, not display text.
    /// </summary>
    public ShipDescriptor(SHIP_TYPE _sType, string _name, string _desc, WeaponDescriptor.WEAPON_TYPE _defaultWpn)
    {
        name = _name;
        sType = _sType;
        desc = _desc;
        defaultWeapon = _defaultWpn;
    }
}
