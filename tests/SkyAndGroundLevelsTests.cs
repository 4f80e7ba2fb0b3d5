using System;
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
            // The first level is switched off before level n is switched on, so only one level
            // manager runs.
            m.activeLevel.gameObject.SetActive(false);
            // The session's level number is set to n to match the level now active.
            Battle.Session.levelNum = n;
            m.gameLevels[n].SetActive(true);
            m.activeLevel = m.gameLevels[n].GetComponent<GenericLevelManager>();
            // One frame lets the newly active level start before the test reads it.
            Battle.Frames(1);
            return m.activeLevel;
        }

        /// <summary>The waves flown, the next one is the boss: its warning, then the boss itself.</summary>
        static T Boss<T>(GenericLevelManager level) where T : Component
        {
            // The dialogs close first. Then one wave left makes the next wave the boss.
            Battle.WaitOutDialogs();
            level.wavesLeft = 1;
            // This runs at most 20 * 60 frames, twenty seconds at sixty frames a second. If no
            // boss comes, the line below fails on the null reference.
            for (int i = 0; i < 20 * 60 && level.spawnedBossReference == null; i++) PlayerLoop.RunFrame();
            return level.spawnedBossReference.GetComponent<T>();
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
            Battle.WaitOutDialogs();

            Battle.Hunt(60f, () => Battle.Find("Rescue_").Length > 0, "Transport");
            // The rescue comes halfway, with integer division: 9 waves would leave 4.
            Assert.Equal(level.levelWaveAmount / 2, level.wavesLeft);
            Battle.TakeRescue();
            // Taking the rescue unlocks the level's ally at once, before its thank-you talk.
            Assert.True(Battle.Session.isAllyUnlocked(ally));
            Battle.FlyTo(-200f, 0f);                                // back to face what comes
            Battle.Hunt(30f, () => Battle.Manager.showingDialogs);
            Assert.Contains("text: " + rescued, Battle.Screen());
            Battle.WaitOutDialogs();

            // The warning comes only after every wave: wavesLeft reads 0 once bossSpawned is set.
            Battle.Hunt(60f, () => level.bossSpawned);
            Assert.Contains("text: WARNING", Battle.Screen());
            Assert.Equal(0, level.wavesLeft);
            // The hunt stops as soon as the achievement name shows in the captured output.
            string printed = Battle.Printed(log =>
            {
                Battle.Run("wait 6");                               // it comes in and speaks
                Battle.WaitOutDialogs();
                Battle.Hunt(90f, () => log.ToString().Contains(achievement), boss);
            });
            Assert.Contains($"Steam: achievement {achievement} set", printed);
        }

        [Fact]
        public void WeaponPlatformStopsInTheMiddleRaisesItsTurretRowsInTurnAndAFallenPlatformTakesItsBridgeDown()
        {
            // Begin(2) is the third level, whose boss is the weapon platform.
            WeaponPlatformBoss boss = Boss<WeaponPlatformBoss>(Begin(2));
            Battle.Run("wait 3.1");                                 // it crosses the view from the left
            Assert.Contains("text: The weapon platform is here.", Battle.Screen());
            Assert.InRange(boss.transform.position.x, 215f, 220f);

            Battle.Run("wait 9");                                   // then drifts to the middle
            Assert.InRange(boss.transform.position.x, -1f, 1f);
            // No upper row is up at the middle. Row 2 rises 5 s later, and row 3 comes 10 s after
            // that.
            Assert.DoesNotContain(boss.row2Turrets.Concat(boss.row3Turrets), t => t.activeSelf);
            Battle.Run("wait 5");
            Assert.All(boss.row2Turrets, t => Assert.True(t.activeInHierarchy));
            Assert.False(boss.row3Turrets[0].activeSelf);
            Battle.Run("wait 10");
            Assert.True(boss.row3Turrets[0].activeInHierarchy);

            Damageable gauge = boss.GetComponent<Damageable>();
            Assert.Equal(5f, gauge.getHp());                        // a point for each platform and bridge, and one
            // Killing one platform also kills its bridge, so the gauge drops by two, from 5 to 3,
            // while the main tower stands.
            boss.platforms[0].TakeDamage(boss.platforms[0].getHp());
            Assert.False(boss.platforms[0].gameObject.activeSelf);
            Assert.True(boss.bridges[0].isDead);
            Assert.False(boss.row2Turrets[0].activeInHierarchy);    // its tower fell with it
            Assert.Equal(3f, gauge.getHp());
            Assert.False(boss.mainTower.isDead);
        }

        [Fact]
        public void CarrierOpensItsRocketDoorsLetsOutAnAdAndBelowHalfItsHitPointsFiresItsBroadsidersInTurn()
        {
            CarrierBoss boss = Boss<CarrierBoss>(Begin(3));
            Battle.Run("wait 4.1");                                 // it rises from below
            Assert.Contains("text: The carrier is here.", Battle.Screen());
            // After 4.1 s it sits at (240, -100), within one unit.
            Assert.InRange(Vector3.Distance(new Vector3(240f, -100f), boss.transform.position), 0f, 1f);
            Assert.DoesNotContain(boss.rocketDoorsLeft, d => d.activeSelf);

            Battle.Run("wait 4.5");
            Assert.All(boss.rocketDoorsLeft, d => Assert.True(d.activeSelf));
            Assert.Empty(Battle.Find("CarrierAd"));
            Battle.Run("wait 6.5");                                 // ten seconds into its sweeps, out through the gate
            Assert.Single(Battle.Find("CarrierAd"));

            Assert.DoesNotContain(boss.broadSiders, b => b.activeSelf);
            // Taking 60% of max hp puts it below half, which starts the broadsiders one at a time.
            boss.damageable.TakeDamage(boss.damageable.maxhp * 0.6f);
            Battle.Frames(1);
            // The active broadsider moves along each half second: first, then second, then third.
            Assert.Equal(new[] { true, false, false }, boss.broadSiders.Select(b => b.activeSelf));
            Battle.Run("wait 0.6");                                 // half a second each
            Assert.Equal(new[] { false, true, false }, boss.broadSiders.Select(b => b.activeSelf));
            Battle.Run("wait 0.5");
            Assert.Equal(new[] { false, false, true }, boss.broadSiders.Select(b => b.activeSelf));

            // its fighters shot down in view burst into a ring of bullets
            Damageable fighter = Battle.Enemy(boss.fighterPrefab, 100f, 0f);
            // A frame passes before the kill, so the fighter is placed and running when it dies.
            Battle.Frames(1);
            fighter.TakeDamage(fighter.maxhp);
            // Exactly one burst comes from the one fighter killed.
            Assert.Single(Battle.Find("Shrapnel"));
        }

        [Fact]
        public void SecondSkyLevelSendsSixMissilesFromOneSideEverySixteenSeconds()
        {
            // Six missiles are out as soon as the opening dialogs end.
            Begin(3);
            Battle.WaitOutDialogs();
            GameObject[] missiles = Battle.Find("Missile");
            Assert.Equal(6, missiles.Length);
            Assert.Single(missiles.Select(m => m.transform.position.y).Distinct());   // all from above or all from below

            Battle.Run("wait 15");                                  // across the view and gone
            Assert.Empty(Battle.Find("Missile"));
            // About 16.5 s after the first group the next six are out, one group every sixteen
            // seconds.
            Battle.Run("wait 1.5");
            Assert.Equal(6, Battle.Find("Missile").Length);
        }

        [Fact]
        public void MissileThatMeetsAShipHurtsItByItsBlowAndBursts()
        {
            Battle.Start(tutorial: true);
            Damageable ship = Battle.Ship.GetComponent<Damageable>();
            Vector3 at = Battle.Ship.transform.position;
            Damageable missile = Battle.Enemy(Battle.Manager.carrierMissilePrefab, at.x, at.y - 150f, 150f, 0f);   // rising at it

            Battle.Run("wait 1.5");

            Assert.False(missile.gameObject.activeSelf);
            // The missile's blow costs exactly 2 hp, and the missile is gone after the hit.
            Assert.Equal(ship.maxhp - 2f, ship.getHp());
        }

        [Fact]
        public void RotatingBossSpinsAboutThenStopsToFireItsCannonsAndWithoutItsTurretsTakesTheBackground()
        {
            RotatingBoss boss = Boss<RotatingBoss>(Begin(4));
            Battle.Run("wait 4.1");                                 // it rises from below
            Assert.Contains("text: Face me!", Battle.Screen());
            // It rises the way the carrier does, reaching (120, 0) after 4.1 s.
            Assert.InRange(Vector3.Distance(new Vector3(120f, 0f), boss.transform.position), 0f, 1f);

            // Over half its hp gone means all four cannons open when it stops to fire.
            boss.damageable.TakeDamage(boss.damageable.maxhp * 0.6f);
            Battle.Run("wait 10");
            // Ten seconds on, it is more than 20 units from where it stopped, spinning about.
            Assert.True(Vector3.Distance(new Vector3(120f, 0f), boss.transform.position) > 20f);
            Assert.DoesNotContain(boss.cannons, c => c.activeSelf);
            Battle.Run("wait 10.5");                                // twenty seconds of spinning, then it stops to fire
            Assert.All(boss.cannons, c => Assert.True(c.activeSelf));   // more than half hurt: all four

            foreach (Damageable turret in boss.stage1turrets) turret.TakeDamage(turret.maxhp);
            Assert.DoesNotContain(boss.stage1turrets, t => t.gameObject.activeSelf);
            Battle.Run("wait 8.2");                                 // turns, goes back, turns to face the fleet
            // Without its stage-one turrets it ends at (165, 0), turned to 90 degrees to one
            // decimal place.
            Assert.Equal(new Vector3(165f, 0f), boss.transform.position);
            Assert.Equal(90f, boss.transform.rotation.eulerAngles.z, 1);
        }
    }
}
