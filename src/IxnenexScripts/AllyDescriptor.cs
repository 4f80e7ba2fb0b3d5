/*
 * Describes the recruitable characters with language keys rather than display text. GAME_ALLIES
 * maps seven AType values to a name key and three description keys of growing detail, and
 * GetRelevantDescription chooses among those keys by AllyUnlockStatus. getNameFromPortrait turns a
 * dialogue portrait name into the same name key, and ConversationManager uses that key as a line
 * header.
 */
using System.Collections.Generic;

public class AllyDescriptor
{
    public enum AType
    {
        PLAYER = 0,
        ALLIGATOR_PRIEST = 1,
        GENTLEMAN_SNAKE = 2,
        HUMAN_VETERAN = 3,
        OXELG_SAMURAI = 4,
        OWL_BRUTE = 5,
        UNKILLABLE_GIRL = 6,        
        TUTORIAL = 7,
        NONE = 8,
        /// <summary>
        /// Amount follows NONE, so it equals 9, the count of the values above it.
        /// </summary>
        Amount
    }

    /// <summary>
    /// The values rise with how much is revealed, from nothing up to the full description.
    /// </summary>
    public enum AllyUnlockStatus : short
    {
        LOCKED = 0,
        UNLOCKED_BASIC = 1,
        KNOW_MORE = 2,
        KNOW_ALL = 3
    }
    private AType aType;
    public string name;
    public string desc_basic;
    public string desc_medium;
    public string desc_full;

    /// <summary>
    /// TUTORIAL, NONE and Amount have no entry, so indexing this table with any of them throws
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<AType, AllyDescriptor> GAME_ALLIES = new Dictionary<AType, AllyDescriptor>()
    {
          {AType.ALLIGATOR_PRIEST, new AllyDescriptor(AType.ALLIGATOR_PRIEST,"priest_name","priest_basic_desc","priest_medium_desc", "priest_full_desc")},
          {AType.GENTLEMAN_SNAKE, new AllyDescriptor(AType.GENTLEMAN_SNAKE,"snake_name","snake_basic_desc","snake_medium_desc", "snake_full_desc")},
          {AType.HUMAN_VETERAN, new AllyDescriptor(AType.HUMAN_VETERAN,"veteran_name","veteran_basic_desc","veteran_medium_desc", "veteran_full_desc")},
          {AType.OXELG_SAMURAI, new AllyDescriptor(AType.OXELG_SAMURAI,"samurai_name","samurai_basic_desc","samurai_medium_desc", "samurai_full_desc")},
          {AType.OWL_BRUTE, new AllyDescriptor(AType.OWL_BRUTE,"owl_name","owl_basic_desc","owl_medium_desc", "owl_full_desc")},
          {AType.UNKILLABLE_GIRL, new AllyDescriptor(AType.UNKILLABLE_GIRL,"girl_name","girl_basic_desc","girl_medium_desc", "girl_full_desc")},
          {AType.PLAYER, new AllyDescriptor(AType.PLAYER,"robo_name","robo_basic_desc","robo_medium_desc", "robo_full_desc")},
    };

    public AllyDescriptor(AType _aType, string _name, string _desc_basic, string _desc_medium, string _desc_full)
    {
        name = _name;
        aType = _aType;
        name = _name;
        desc_basic = _desc_basic;
        desc_medium = _desc_medium;
        desc_full = _desc_full;
    }

    /// <summary>
    /// Portrait names are a character prefix plus one of five moods, and each maps to that
    /// character's name key. For example, "owl_joy" gives "owl_name", and "robo_sad" gives
    /// "robo_name", which is the PLAYER key. Any other string, including null, falls to the default
    /// and yields an empty string.
    /// </summary>
    public static string getNameFromPortrait(string portrait)
    {
        switch (portrait)
        {
            case "priest_normal":
            case "priest_joy":
            case "priest_sad":
            case "priest_wonder":
            case "priest_angry":
                return "priest_name";

            case "snake_normal":
            case "snake_sad":
            case "snake_joy":
            case "snake_wonder":
            case "snake_angry":
                return "snake_name";

            case "robo_sad":
            case "robo_joy":
            case "robo_normal":
            case "robo_wonder":
            case "robo_angry":
                return "robo_name";

            case "veteran_normal":
            case "veteran_joy":
            case "veteran_sad":
            case "veteran_wonder":
            case "veteran_angry":
                return "veteran_name";

            case "samurai_normal":
            case "samurai_joy":
            case "samurai_sad":
            case "samurai_wonder":
            case "samurai_angry":
                return "samurai_name";

            case "owl_normal":
            case "owl_sad":
            case "owl_joy":
            case "owl_wonder":
            case "owl_angry":
                return "owl_name";

            case "girl_sad":
            case "girl_normal":
            case "girl_joy":
            case "girl_wonder":
            case "girl_angry":
                return "girl_name";
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// LOCKED returns text already passed through TranslationHandler, while the other tiers return
    /// raw keys from GAME_ALLIES; for example, KNOW_MORE on OWL_BRUTE gives "owl_medium_desc". A
    /// short value outside 0 to 3 matches no branch and returns an empty string. An AType without a
    /// table entry throws unless the status is LOCKED.
    /// </summary>
    public static string GetRelevantDescription(AType aType, AllyUnlockStatus allyUnlockStatus)
    {
        if (allyUnlockStatus == AllyUnlockStatus.LOCKED)
        {
            return TranslationHandler.Translate("character_unavailable");
        }
        if (allyUnlockStatus == AllyUnlockStatus.UNLOCKED_BASIC)
        {
            return GAME_ALLIES[aType].desc_basic;
        }
        if (allyUnlockStatus == AllyUnlockStatus.KNOW_MORE)
        {
            return GAME_ALLIES[aType].desc_medium;
        }
        if (allyUnlockStatus == AllyUnlockStatus.KNOW_ALL)
        {
            return GAME_ALLIES[aType].desc_full;
        }
        return string.Empty;
    }
}
