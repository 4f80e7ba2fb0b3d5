/*
 * Reports game achievements to Steam through Steamworks.SteamUserStats. A static table maps each
 * achievement enum value to its Steam API name, and each instance holds a table of integer stat
 * names that start at zero, along with a timestamp and an interval for stat updates.
 */
using System.Collections.Generic;

/// <summary>
/// Steam Platform Wrapper
/// </summary>
public class SteamWrapper
{
    Dictionary<string, int> INT_STAT_VALUES;
    float tLastStatUpdate = 0;
    const float STAT_UPDATE_INTERVAL = 60.0f;

    /// <summary>
    /// Achievement types missing from this table are ignored by UnlockAchievement.
    /// </summary>
    static readonly Dictionary<AchievementWrapper.AType, string> UNLOCKABLE_STEAM_ACHIEVEMENTS = new Dictionary<AchievementWrapper.AType, string>
    {
        {AchievementWrapper.AType.BOSS_1_DEAD, "achievement_boss_1_dead"},
        {AchievementWrapper.AType.BOSS_2_DEAD, "achievement_boss_2_dead"},
        {AchievementWrapper.AType.BOSS_3_DEAD, "achievement_boss_3_dead"},
        {AchievementWrapper.AType.BOSS_4_DEAD, "achievement_boss_4_dead"},
        {AchievementWrapper.AType.BOSS_5_DEAD, "achievement_boss_5_dead"},
        {AchievementWrapper.AType.BOSS_6_DEAD, "achievement_boss_6_dead"},
        {AchievementWrapper.AType.BOSS_7_DEAD, "achievement_boss_7_dead"},
        {AchievementWrapper.AType.BOSS_8_DEAD, "achievement_boss_8_dead"},
        {AchievementWrapper.AType.DEATH_ENDING, "achievement_death_ending"},
        {AchievementWrapper.AType.HAPPY_ENDING, "achievement_happy_ending"},
    };

    public SteamWrapper()
    {
        Dictionary<string, int> tmpDict = new Dictionary<string, int>();
        tmpDict.Add("stat_systems", 0);
        tmpDict.Add("stat_bosses_destroyed", 0);
        tmpDict.Add("stat_candy", 0);
        tmpDict.Add("stat_meteors_crushed", 0);

        INT_STAT_VALUES = tmpDict;
    }

    /// <summary>
    /// Sets the mapped achievement and then calls StoreStats to send the change; unmapped types do
    /// nothing.
    /// </summary>
    public void UnlockAchievement(AchievementWrapper.AType unlockedAchievement)
    {
        if (UNLOCKABLE_STEAM_ACHIEVEMENTS.ContainsKey(unlockedAchievement))
        {
            Steamworks.SteamUserStats.SetAchievement(UNLOCKABLE_STEAM_ACHIEVEMENTS[unlockedAchievement]);
            Steamworks.SteamUserStats.StoreStats();
        }

    }

}
