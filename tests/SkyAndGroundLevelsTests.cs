using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Levels three to five (gameLevels[2] to [4]): the sky levels, the first ground level and their bosses.
    /// They lie behind the demo's check, so each test begins there as its own doing.</summary>
    public class SkyAndGroundLevelsTests
    {
        /// <summary>A run at level n: the battle starts on the first level as the title starts it, its intro seen before
        /// and the armour perks of the two bosses before taken, then the test hands the manager gameLevels[n] in its
        /// place, as MasterLevelManager.Awake would for a run at level n that the demo let through.</summary>
        static GenericLevelManager Begin(int n)
        {
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY, prepare: s =>
            {
                s.showIntro = false;
                s.AddPickUp(0, PickupDescriptor.PICKUP_TYPE.LIGHTLY_ARMORED);
                s.AddPickUp(0, PickupDescriptor.PICKUP_TYPE.HEAVILY_ARMORED);
            });
            MasterLevelManager m = Battle.Manager;
            m.eventManager.hideDialogs();                           // the first level's objective line
            m.activeLevel.gameObject.SetActive(false);
            Battle.Session.levelNum = n;
            m.gameLevels[n].SetActive(true);
            m.activeLevel = m.gameLevels[n].GetComponent<GenericLevelManager>();
            Battle.Frames(1);
            return m.activeLevel;
        }

        [Theory]
        [InlineData(2, "Objective: cross the sky.", AllyDescriptor.AType.HUMAN_VETERAN, "Thanks for the rescue.", "MainTower", "achievement_boss_3_dead")]
        [InlineData(3, "Objective: reach the carrier.", AllyDescriptor.AType.OXELG_SAMURAI, "You freed me.", "Carrier", "achievement_boss_4_dead")]
        [InlineData(4, "Objective: cross the surface.", AllyDescriptor.AType.OWL_BRUTE, "Free at last!", "RotatingBoss", "achievement_boss_5_dead")]
        public void LevelRunsItsWavesWithItsAllysRescueToItsBossWhoseFallReachesSteam(int n, string objective, AllyDescriptor.AType ally,
            string rescued, string boss, string achievement)
        {
            GenericLevelManager level = Begin(n);
            Assert.Contains("text: " + objective, Battle.Screen());
            Battle.SkipDialogs();

            Battle.Hunt(60f, () => Battle.Find("Rescue_").Length > 0, "Transport");
            Assert.Equal(level.levelWaveAmount / 2, level.wavesLeft);
            Battle.Run("wait 3");                                   // the pickup comes to the middle
            Battle.FlyTo(0f, 0f);
            Battle.Run("press Pickup");
            Assert.True(Battle.Session.isAllyUnlocked(ally));
            Battle.FlyTo(-200f, 0f);                                // back to face what comes
            Battle.Hunt(30f, () => Battle.Manager.showingDialogs);
            Assert.Contains("text: " + rescued, Battle.Screen());
            Battle.SkipDialogs();

            Battle.Hunt(60f, () => level.bossSpawned);
            Assert.Contains("text: WARNING", Battle.Screen());
            Assert.Equal(0, level.wavesLeft);
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                Battle.Run("wait 6");                               // it comes in and speaks
                Battle.SkipDialogs();
                Battle.Hunt(90f, () => log.ToString().Contains(achievement), boss);
            }
            finally { Console.SetOut(console); }
            Assert.Contains($"Steam: achievement {achievement} set", log.ToString());
        }
    }
}
