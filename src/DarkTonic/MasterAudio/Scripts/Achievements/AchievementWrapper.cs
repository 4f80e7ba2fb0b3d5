/*
 * Passes achievement unlocks, identified by the boss-death and ending values of AType, to one
 * static SteamWrapper that is created when the class is first used.
 */
using UnityEngine;

public class AchievementWrapper
{
	void Start ()
    {
      
    }
	
	void Update ()
    {
		
	}

    static SteamWrapper steam = new SteamWrapper();

    public static void Complete(AType aType)
    {
        steam.UnlockAchievement(aType);
    }

    public enum AType
    {
        BOSS_1_DEAD,
        BOSS_2_DEAD,
        BOSS_3_DEAD,
        BOSS_4_DEAD,
        BOSS_5_DEAD,
        BOSS_6_DEAD,
        BOSS_7_DEAD,
        BOSS_8_DEAD,
        DEATH_ENDING,
        HAPPY_ENDING,
    }
}
