/*
 * Defines the bonus catalogue: each PickupDescriptor pairs a PICKUP_TYPE with a display color,
 * name and description keys, an optional prerequisite bonus and an optional linked unlockable.
 * BONUS_LIST builds one instance per type through the constructor when the class is first used.
 * The static lists group the types into a general set and per-character sets. All of this data is
 * static, so every caller shares the same descriptor objects.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable lets Unity store descriptors in serialized fields such as BonusPickup.activePickup,
/// and Unity serializes the public fields below.
/// </summary>
[Serializable]
public class PickupDescriptor
{

    /// <summary>
    /// In BONUS_LIST the snake, priest and character bonuses are all GREEN, and COINSMITH, VAMPIRE
    /// and ASSASSIN are YELLOW. SCORE_JUNKIE and MEDAL_FINDER are PINK, the fire-rate and two gauge
    /// bonuses are BLUE, and the rest are RED.
    /// </summary>
    public enum PICKUP_COLOR
    {
        /// <summary>
        /// Values run by position from RED = 0 to PINK = 4; serialized colors are stored as these
        /// numbers, so reordering changes what saved values mean.
        /// </summary>
        RED,
        BLUE,
        GREEN,
        YELLOW,
        PINK
    }
    public PICKUP_COLOR pColor;

    /// <summary>
    /// The underlying type is uint, and members are numbered by position from RELOAD_TIME_PLAYER =
    /// 0 to NONE = 30. Serialized values refer to those numbers, so inserting a member shifts every
    /// later number and changes what stored values mean.
    /// </summary>
    public enum PICKUP_TYPE : uint
    {
        /// <summary>
        /// RELOAD_TIME_PLAYER to ASSASSIN (0–20) are the general bonuses: fifteen are in
        /// BASIC_BONUSES, and the three snake and three priest ones are in SNAKE_BONUSES and
        /// PRIEST_BONUSES.
        /// </summary>
        RELOAD_TIME_PLAYER,
        RELOAD_TIME_SNAKE,
        RELOAD_TIME_PRIEST,
        ALLY_FIRE_RATE_ON_SPECIAL,
        PLUS_HP,
        SPECIAL_GAUGE_FILL_FASTER,
        SPECIAL_GAUGE_FILL_ON_HITS,
        PLUS_PRIEST_DAMAGE,
        PLUS_SNAKE_DAMAGE,
        /// <summary>
        /// No other bonus is used as a dependency: PLUS_BULLET_DAMAGE_II names this one, and every
        /// other entry uses NONE.
        /// </summary>
        PLUS_BULLET_DAMAGE_I,
        /// <summary>
        /// In BONUS_LIST its dependency is PLUS_BULLET_DAMAGE_I; both tiers are in BASIC_BONUSES,
        /// and nothing in this class enforces the order in which they are taken.
        /// </summary>
        PLUS_BULLET_DAMAGE_II,
        PRIEST_PLUS_HEALS,
        SNAKE_FASTER_SPECIAL_BULLET,
        SCORE_JUNKIE,
        MEDAL_FINDER,
        /// <summary>
        /// LIGHTLY_ARMORED is declared before HEAVILY_ARMORED but added to BONUS_LIST after it;
        /// only HEAVILY_ARMORED carries an unlockable.
        /// </summary>
        LIGHTLY_ARMORED,
        HEAVILY_ARMORED,
        PLUS_DAMAGE_MINUS_HP,
        /// <summary>
        /// CoinPickup checks the collecting player's selectedPickups for COINSMITH and calls
        /// HealAll(0.1) on each coin it collects.
        /// </summary>
        COINSMITH,
        VAMPIRE,
        ASSASSIN,

        /// <summary>
        /// Character-specific bonuses run from here to OXELG_RELOAD_SPEED, each in its own
        /// character list. Their keys need not match the member names: JACK uses pickup_veteran_*
        /// and OXELG uses pickup_samurai_*.
        /// </summary>
        JACK_DAMAGE_BOOST,

        GIRL_DAMAGE_BOOST,
        GIRL_RELOAD_TIME,

        OWL_DAMAGE_BOOST,
        OWL_HEAL_BOOST,
        OWL_RELOAD_TIME,

        OXELG_DAMAGE_BOOST,
        OXELG_RELOAD_SPEED,

        /// <summary>
        /// TUTORIAL_END has a BONUS_LIST entry but is in none of the grouping lists. Its desc key,
        /// tutorial_collect_me, does not follow the name-plus-_desc pattern the other entries use.
        /// </summary>
        TUTORIAL_END,

        /// <summary>
        /// NONE marks no dependency and is the constructor default. It has no BONUS_LIST entry, so
        /// BONUS_LIST[NONE] throws KeyNotFoundException, and lookups that may see it need
        /// TryGetValue or ContainsKey.
        /// </summary>
        NONE
    }
    /// <summary>
    /// Repeats the dictionary key in each BONUS_LIST entry, so a descriptor handed around alone
    /// still knows its type; every entry keeps the key and this field equal.
    /// </summary>
    public PICKUP_TYPE type;

    /// <summary>
    /// name and desc hold key-style identifiers such as pickup_plus_hp and pickup_plus_hp_desc.
    /// Code needing a key must read these fields rather than derive it from the enum member.
    /// </summary>
    public string name;
    public string desc;
    public PICKUP_TYPE dependency;
    /// <summary>
    /// Links the bonus to an UnlockableDescriptor type: MORE_HP for PLUS_HP, and the same-named
    /// type for PRIEST_PLUS_HEALS, HEAVILY_ARMORED and VAMPIRE. Every other entry uses NONE.
    /// </summary>
    public UnlockableDescriptor.UNLOCKABLE_TYPE unlockable;
    
    /// <summary>
    /// One shared descriptor per type, covering every PICKUP_TYPE except NONE. The collection
    /// initializer calls Add, so a repeated key throws during class initialization and makes
    /// PickupDescriptor unusable. readonly fixes only the reference, so changing an entry's fields
    /// changes it for every reader. Insertion order differs from enum order, and Dictionary
    /// promises no enumeration order, so iteration order must not be relied on.
    /// </summary>
    public static readonly Dictionary<PICKUP_TYPE, PickupDescriptor> BONUS_LIST = new Dictionary<PICKUP_TYPE, PickupDescriptor>
    {
        {
            PICKUP_TYPE.RELOAD_TIME_PLAYER,
            new PickupDescriptor(
                PICKUP_TYPE.RELOAD_TIME_PLAYER,
                PICKUP_COLOR.RED,
                "pickup_reload_time", 
                "pickup_reload_time_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.RELOAD_TIME_SNAKE,
            new PickupDescriptor(
                PICKUP_TYPE.RELOAD_TIME_SNAKE,
                PICKUP_COLOR.GREEN,
                "pickup_reload_time_snake", 
                "pickup_reload_time_snake_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.RELOAD_TIME_PRIEST,
            new PickupDescriptor(
                PICKUP_TYPE.RELOAD_TIME_PRIEST,
                PICKUP_COLOR.GREEN,
                "pickup_reload_time_priest",
                "pickup_reload_time_priest_desc",
                PICKUP_TYPE.NONE,
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.ALLY_FIRE_RATE_ON_SPECIAL,
            new PickupDescriptor(
                PICKUP_TYPE.ALLY_FIRE_RATE_ON_SPECIAL, 
                PICKUP_COLOR.BLUE,
                "pickup_ally_fire_rate_on_special", 
                "pickup_ally_fire_rate_on_special_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.PLUS_HP,
            new PickupDescriptor(
                PICKUP_TYPE.PLUS_HP, 
                PICKUP_COLOR.RED,
                "pickup_plus_hp", 
                "pickup_plus_hp_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.MORE_HP)
        },
        {
            PICKUP_TYPE.SPECIAL_GAUGE_FILL_FASTER,
            new PickupDescriptor(
                PICKUP_TYPE.SPECIAL_GAUGE_FILL_FASTER, 
                PICKUP_COLOR.BLUE,
                "pickup_faster_gauge", 
                "pickup_faster_gauge_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.SPECIAL_GAUGE_FILL_ON_HITS,
            new PickupDescriptor(
                PICKUP_TYPE.SPECIAL_GAUGE_FILL_ON_HITS, 
                PICKUP_COLOR.BLUE,
                "pickup_gauge_on_hit", 
                "pickup_gauge_on_hit_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.PLUS_PRIEST_DAMAGE,
            new PickupDescriptor(
                PICKUP_TYPE.PLUS_PRIEST_DAMAGE, 
                PICKUP_COLOR.GREEN,
                "pickup_priest_damage", 
                "pickup_priest_damage_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.PLUS_SNAKE_DAMAGE,
            new PickupDescriptor(
                PICKUP_TYPE.PLUS_SNAKE_DAMAGE, 
                PICKUP_COLOR.GREEN,
                "pickup_snake_damage", 
                "pickup_snake_damage_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.PLUS_BULLET_DAMAGE_I,
            new PickupDescriptor(
                PICKUP_TYPE.PLUS_BULLET_DAMAGE_I, 
                PICKUP_COLOR.RED,
                "pickup_bullet_i_damage", 
                "pickup_bullet_i_damage_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.PLUS_BULLET_DAMAGE_II,
            new PickupDescriptor(
                PICKUP_TYPE.PLUS_BULLET_DAMAGE_II, 
                PICKUP_COLOR.RED,
                "pickup_bullet_ii_damage", 
                "pickup_bullet_ii_damage_desc", 
                PICKUP_TYPE.PLUS_BULLET_DAMAGE_I, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.PRIEST_PLUS_HEALS,
            new PickupDescriptor(
                PICKUP_TYPE.PRIEST_PLUS_HEALS, 
                PICKUP_COLOR.GREEN,
                "pickup_priest_plus_heals",
                "pickup_priest_plus_heals_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.PRIEST_PLUS_HEALS)
        },
        {
            PICKUP_TYPE.SNAKE_FASTER_SPECIAL_BULLET,
            new PickupDescriptor(
                PICKUP_TYPE.SNAKE_FASTER_SPECIAL_BULLET, 
                PICKUP_COLOR.GREEN,
                "pickup_snake_faster_special_bullet", 
                "pickup_snake_faster_special_bullet_desc",
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.SCORE_JUNKIE,
            new PickupDescriptor(
                PICKUP_TYPE.SCORE_JUNKIE, 
                PICKUP_COLOR.PINK,
                "pickup_score_junkie", 
                "pickup_score_junkie_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.MEDAL_FINDER,
            new PickupDescriptor(
                PICKUP_TYPE.MEDAL_FINDER, 
                PICKUP_COLOR.PINK,
                "pickup_medal_finder", 
                "pickup_medal_finder_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.HEAVILY_ARMORED,
            new PickupDescriptor(
                PICKUP_TYPE.HEAVILY_ARMORED, 
                PICKUP_COLOR.RED,
                "pickup_heavy_armor", 
                "pickup_heavy_armor_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.HEAVILY_ARMORED)
        },
        {
            PICKUP_TYPE.LIGHTLY_ARMORED,
            new PickupDescriptor(
                PICKUP_TYPE.LIGHTLY_ARMORED, 
                PICKUP_COLOR.RED,
                "pickup_light_armor", 
                "pickup_light_armor_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP,
            new PickupDescriptor(
                PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP, 
                PICKUP_COLOR.RED,
                "pickup_increase_dmg_reduce_hp", 
                "pickup_increase_dmg_reduce_hp_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.COINSMITH,
            new PickupDescriptor(
                PICKUP_TYPE.COINSMITH, 
                PICKUP_COLOR.YELLOW,
                "pickup_coinsmith", 
                "pickup_coinsmith_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.VAMPIRE,
            new PickupDescriptor(
                PICKUP_TYPE.VAMPIRE, 
                PICKUP_COLOR.YELLOW,
                "pickup_vampire", 
                "pickup_vampire_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.VAMPIRE)
        },
        {
            PICKUP_TYPE.ASSASSIN,
            new PickupDescriptor(
                PICKUP_TYPE.ASSASSIN, 
                PICKUP_COLOR.YELLOW,
                "pickup_assassin", 
                "pickup_assassin_desc", 
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        //specific
        {
            PICKUP_TYPE.JACK_DAMAGE_BOOST,
            new PickupDescriptor(
                PICKUP_TYPE.JACK_DAMAGE_BOOST,
                PICKUP_COLOR.GREEN,
                "pickup_veteran_damage",
                "pickup_veteran_damage_desc",
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        
        {
            PICKUP_TYPE.OXELG_RELOAD_SPEED,
            new PickupDescriptor(
                PICKUP_TYPE.OXELG_RELOAD_SPEED,
                PICKUP_COLOR.GREEN,
                "pickup_samurai_reload",
                "pickup_samurai_reload_desc",
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.OXELG_DAMAGE_BOOST,
            new PickupDescriptor(
                PICKUP_TYPE.OXELG_DAMAGE_BOOST,
                PICKUP_COLOR.GREEN,
                "pickup_samurai_damage",
                "pickup_samurai_damage_desc",
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.OWL_DAMAGE_BOOST,
            new PickupDescriptor(
                PICKUP_TYPE.OWL_DAMAGE_BOOST,
                PICKUP_COLOR.GREEN,
                "pickup_owl_damage",
                "pickup_owl_damage_desc",
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.OWL_RELOAD_TIME,
            new PickupDescriptor(
                PICKUP_TYPE.OWL_RELOAD_TIME,
                PICKUP_COLOR.GREEN,
                "pickup_owl_reload",
                "pickup_owl_reload_desc",
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.OWL_HEAL_BOOST,
            new PickupDescriptor(
                PICKUP_TYPE.OWL_HEAL_BOOST,
                PICKUP_COLOR.GREEN,
                "pickup_owl_heal",
                "pickup_owl_heal_desc",
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.GIRL_DAMAGE_BOOST,
            new PickupDescriptor(
                PICKUP_TYPE.GIRL_DAMAGE_BOOST,
                PICKUP_COLOR.GREEN,
                "pickup_girl_damage",
                "pickup_girl_damage_desc",
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },
        {
            PICKUP_TYPE.GIRL_RELOAD_TIME,
            new PickupDescriptor(
                PICKUP_TYPE.GIRL_RELOAD_TIME,
                PICKUP_COLOR.GREEN,
                "pickup_girl_reload",
                "pickup_girl_reload_desc",
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        },

        {
            PICKUP_TYPE.TUTORIAL_END,
            new PickupDescriptor(
                PICKUP_TYPE.TUTORIAL_END,
                PICKUP_COLOR.RED,
                "pickup_tutorial_end",
                "tutorial_collect_me",
                PICKUP_TYPE.NONE, 
                UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
        }
    };
    
    /// <summary>
    /// A general set of fifteen types, covering every PICKUP_TYPE from 0 to 20 except the six snake
    /// and priest ones. Each type in this list and the lists below has a BONUS_LIST entry, so
    /// indexing BONUS_LIST with any of them does not throw.
    /// </summary>
    public static readonly List<PICKUP_TYPE> BASIC_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.RELOAD_TIME_PLAYER,
        PICKUP_TYPE.ALLY_FIRE_RATE_ON_SPECIAL,
        PICKUP_TYPE.PLUS_HP,
        PICKUP_TYPE.SPECIAL_GAUGE_FILL_FASTER,
        PICKUP_TYPE.SPECIAL_GAUGE_FILL_ON_HITS,
        PICKUP_TYPE.PLUS_BULLET_DAMAGE_I,
        PICKUP_TYPE.PLUS_BULLET_DAMAGE_II,
        PICKUP_TYPE.SCORE_JUNKIE,
        PICKUP_TYPE.MEDAL_FINDER,
        PICKUP_TYPE.HEAVILY_ARMORED,
        PICKUP_TYPE.LIGHTLY_ARMORED,
        PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP,
        PICKUP_TYPE.COINSMITH,
        PICKUP_TYPE.VAMPIRE,
        PICKUP_TYPE.ASSASSIN
    };
    /// <summary>
    /// Priest-only bonuses, kept out of BASIC_BONUSES.
    /// </summary>
    public static readonly List<PICKUP_TYPE> PRIEST_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.PLUS_PRIEST_DAMAGE,
        PICKUP_TYPE.PRIEST_PLUS_HEALS,
        PICKUP_TYPE.RELOAD_TIME_PRIEST,
    };
    /// <summary>
    /// Snake-only bonuses, likewise kept out of BASIC_BONUSES.
    /// </summary>
    public static readonly List<PICKUP_TYPE> SNAKE_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.PLUS_SNAKE_DAMAGE,
        PICKUP_TYPE.RELOAD_TIME_SNAKE,
        PICKUP_TYPE.SNAKE_FASTER_SPECIAL_BULLET,
    };
    /// <summary>
    /// Holds only JACK_DAMAGE_BOOST, whose keys use the veteran name.
    /// </summary>
    public static readonly List<PICKUP_TYPE> VETERAN_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.JACK_DAMAGE_BOOST,
    };
    /// <summary>
    /// OXELG bonuses, whose keys use pickup_samurai_*.
    /// </summary>
    public static readonly List<PICKUP_TYPE> OXELG_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.OXELG_DAMAGE_BOOST,
        PICKUP_TYPE.OXELG_RELOAD_SPEED,
    };
    /// <summary>
    /// OWL bonuses; OWL_HEAL_BOOST is separate from UNLOCKABLE_TYPE.OWL_HEALS, which no descriptor
    /// links to.
    /// </summary>
    public static readonly List<PICKUP_TYPE> OWL_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.OWL_DAMAGE_BOOST,
        PICKUP_TYPE.OWL_HEAL_BOOST,
        PICKUP_TYPE.OWL_RELOAD_TIME,
    };
    /// <summary>
    /// GIRL bonuses, both GREEN like the other character lists.
    /// </summary>
    public static readonly List<PICKUP_TYPE> GIRL_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.GIRL_DAMAGE_BOOST,
        PICKUP_TYPE.GIRL_RELOAD_TIME,
    };

    /// <summary>
    /// Copies each argument into its field with no validation, so nothing stops a descriptor from
    /// naming itself as its dependency. Every BONUS_LIST entry passes all six arguments, so the
    /// NONE defaults apply only to other callers.
    /// </summary>
    public PickupDescriptor(
        PICKUP_TYPE _type, 
        PICKUP_COLOR _pColor,
        string _name, 
        string _desc,
        PICKUP_TYPE _dependency = PICKUP_TYPE.NONE,
        UnlockableDescriptor.UNLOCKABLE_TYPE _unlockable = UnlockableDescriptor.UNLOCKABLE_TYPE.NONE
        )
    {
        name = _name;
        desc = _desc;

        type = _type;
        dependency = _dependency;
        unlockable = _unlockable;
        pColor = _pColor;
    }
}
