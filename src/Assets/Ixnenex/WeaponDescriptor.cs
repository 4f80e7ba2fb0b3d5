/*
 * Static table mapping weapon types to the unlockable each one needs. Weapons missing from
 * WEAPON_DATA, such as PLAYER_NORMAL or SHOTGUN, have no entry, so a plain indexer lookup for them
 * throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Библиотека вооружений, информация о требованиях для разблокирования
/// </summary>
public class WeaponDescriptor : MonoBehaviour {
    /// <summary>
    /// Values are implicit, counted from 0 in declaration order, so inserting a member shifts every
    /// later value.
    /// </summary>
    public enum WEAPON_TYPE {
        PLAYER_NORMAL,
        TRIPPLESHOT,
        SHOTGUN,
        HITSCANGUN,
        MINILASER,
        HUGELASER,
        PLAYER_HEAVY,
        PLAYER_BLASTER,
        PLAYER_BASIC_SHOTGUN,
        PLAYER_SINGUN,
        PLAYER_MEGAGUN,
        BLASTER,
        SNIPER_BLASTER,
        SPREAD_GUN,
        DIVIDING_GUN,
        MINIGUN,
        WAVEGUN,
        BOOMERANG //А = 17
    }

    /// <summary>
    /// Data is a struct, so each dictionary lookup returns a copy of the required unlockable.
    /// </summary>
    public struct Data {
        public UnlockableDescriptor.UNLOCKABLE_TYPE requiredUnlockable;

        public Data(UnlockableDescriptor.UNLOCKABLE_TYPE _requiredUnlock) {
            requiredUnlockable = _requiredUnlock;
        }
    }

    public static readonly Dictionary<WEAPON_TYPE, Data> WEAPON_DATA = new Dictionary<WEAPON_TYPE, Data>() {
        {WEAPON_TYPE.MINILASER, new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.LASER_SMALL)},
        {WEAPON_TYPE.HUGELASER, new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.LASER_BIG)},
        {WEAPON_TYPE.HITSCANGUN, new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.TANKCANNON)},
        {WEAPON_TYPE.BOOMERANG, new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.BOOMERANG)},
        {WEAPON_TYPE.SNIPER_BLASTER, new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.SNIPER_BLASTER)},
        {WEAPON_TYPE.DIVIDING_GUN, new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.DIVIDING_GUN)},
        {WEAPON_TYPE.WAVEGUN, new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.WAVE_GUN)}
    };
}
