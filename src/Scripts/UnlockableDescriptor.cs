/*
 * Lists unlockable items with their name keys and computes experience values that grow
 * geometrically with an unlockable's position. getNextUnlockableExp takes the current unlockable
 * and returns 4000 × 1.4^(its number + 1), truncated toward zero.
 */
using System.Collections.Generic;
using System;

public class UnlockableDescriptor
{
    private const ulong BASE_UNLOCK_EXP = 4000;
    private const float POW = 1.4f;

    /// <summary>
    /// Numbered by position from NONE = 0 to UNLOCKABLE_AMOUNT = 13; those numbers feed the
    /// exponent, so reordering changes every result.
    /// </summary>
    public enum UNLOCKABLE_TYPE : byte
    {
        NONE,
        LASER_SMALL,
        PRIEST_PLUS_HEALS,
        LASER_BIG,
        MORE_HP,
        OWL_HEALS,
        HEAVILY_ARMORED,
        TANKCANNON,
        VAMPIRE,

        SNIPER_BLASTER,
        WAVE_GUN,
        DIVIDING_GUN,
        BOOMERANG,

        /// <summary>
        /// Equals 13, the number of members before it including NONE. Neither it nor NONE has an
        /// UNLOCKABLE_DATA entry, so indexing with them throws KeyNotFoundException.
        /// </summary>
        UNLOCKABLE_AMOUNT
    }

    public struct Data
    {
        public string name;

        public Data(string _name)
        {
            name = _name;
        }
    }

    /// <summary>
    /// BOOMERANG's key is unlockable_fountain_gun, so keys cannot be derived from member names.
    /// </summary>
    public static readonly Dictionary<UNLOCKABLE_TYPE, Data> UNLOCKABLE_DATA = new Dictionary<UNLOCKABLE_TYPE, Data>
    {
        {
            UNLOCKABLE_TYPE.LASER_SMALL,
            new Data("unlockable_laser_small")
        },
        {
            UNLOCKABLE_TYPE.PRIEST_PLUS_HEALS,
            new Data("unlockable_priest_heals")
        },
        {
            UNLOCKABLE_TYPE.MORE_HP,
            new Data("unlockable_more_hp")
        },
        {
            UNLOCKABLE_TYPE.LASER_BIG,
            new Data("unlockable_laser_big")
        },
        {
            UNLOCKABLE_TYPE.HEAVILY_ARMORED,
            new Data("unlockable_heavy_armored")
        },
        {
            UNLOCKABLE_TYPE.OWL_HEALS,
            new Data("unlockable_owl_heals")
        },
        {
            UNLOCKABLE_TYPE.TANKCANNON,
            new Data("unlockable_tank_cannon")
        },
        {
            UNLOCKABLE_TYPE.VAMPIRE,
            new Data("unlockable_vampire")
        },

        {
            UNLOCKABLE_TYPE.SNIPER_BLASTER,
            new Data("unlockable_sniper_blaster")
        },
        {
            UNLOCKABLE_TYPE.WAVE_GUN,
            new Data("unlockable_wave_gun")
        },
        {
            UNLOCKABLE_TYPE.DIVIDING_GUN,
            new Data("unlockable_dividing_gun")
        },
        {
            UNLOCKABLE_TYPE.BOOMERANG,
            new Data("unlockable_fountain_gun")
        }
    };

    public static ulong getNextUnlockableExp(UNLOCKABLE_TYPE currentUnlock)
    {
        // POW is a float that widens to about 1.39999998, so NONE (exponent 1) gives 5599.9999,
        // which the cast truncates to 5599. LASER_SMALL (exponent 2) gives 7839.9997, which
        // becomes 7839.
        return (ulong)(BASE_UNLOCK_EXP * Math.Pow(POW, (byte) (currentUnlock + 1)));
    }
}
