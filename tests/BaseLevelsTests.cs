using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Levels six to eight, their bosses and the endings. They lie behind the demo's check: each test begins
    /// there as its own doing.</summary>
    public class BaseLevelsTests
    {
        /// <summary>A battle on the first level, the armour perks of two bosses before taken, stopped once its intro is
        /// skipped and its objective told; then the manager handed gameLevels[n] as its Awake hands the saved level, and
        /// that level's own lines played.</summary>
        static GenericLevelManager Behind(int n, params AllyDescriptor.AType[] allies)
        {
            // Easy mode adds no wave, so the level starts with exactly levelWaveAmount waves left.
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY, allies: allies, prepare: s =>
            {
                // Added in prepare, so both perks are in the session before the scene loads.
                s.AddPickUp(0, PickupDescriptor.PICKUP_TYPE.LIGHTLY_ARMORED);
                s.AddPickUp(0, PickupDescriptor.PICKUP_TYPE.HEAVILY_ARMORED);
            });
            Battle.Run("wait 1");
            // Attack skips the first level's intro, as the first level's own tests do.
            Battle.Run("press Attack");
            MasterLevelManager m = Battle.Manager;
            // The first level is switched off before the other is switched on, so its Update no
            // longer runs alongside.
            m.activeLevel.gameObject.SetActive(false);
            // The first level's objective lines are played out here, so they do not mix with the
            // new level's lines.
            Battle.WaitOutDialogs();
            // levelNum is what a save would hold; Awake would pick gameLevels[levelNum] from it.
            Battle.Session.levelNum = n;
            m.gameLevels[n].SetActive(true);
            m.activeLevel = m.gameLevels[n].GetComponent<GenericLevelManager>();
            // One frame lets the newly active level start and begin its own lines.
            Battle.Frames(1);
            Battle.WaitOutDialogs();
            return m.activeLevel;
        }

        /// <summary>The lines the Steam stand-in printed while playing.</summary>
        static string Steam(Action play) =>
            string.Join("\n", Battle.Printed(play).Split('\n').Where(l => l.StartsWith("Steam:")).Select(l => l.TrimEnd()));

        /// <summary>The boss of the level once it is on its way in.</summary>
        static T Boss<T>(GenericLevelManager level) where T : Component
        {
            // Hunting fires at whatever is in view while the boss is on its way, so the ship is
            // not idle.
            Battle.Hunt(30f, () => level.spawnedBossReference != null);
            return level.spawnedBossReference.GetComponent<T>();
        }

        /// <summary>Fires level with the point until the condition holds.</summary>
        static void FireAt(Func<Vector3> point, float seconds, Func<bool> until = null) =>
            Battle.Steer(() => point(), seconds, fire: true, levelOnly: true, until: until);

        [Fact]
        public void SecondGroundLevelRunsItsWavesWithTheOwlAlongAndTheGirlsRescueToTheShieldedBossWhoseFallReachesSteam()
        {
            // gameLevels is counted from zero: index 5 is the sixth level.
            var level = Assert.IsType<GroundLevel2Manager>(Behind(5, AllyDescriptor.AType.OWL_BRUTE));
            Assert.Equal(level.levelWaveAmount, level.wavesLeft);

            string steam = Steam(() =>
            {
                // Transports are hunted first, because one of them drops the rescue.
                Battle.Hunt(60f, () => Battle.Find("Rescue_").Length > 0, "Transport");
                Battle.TakeRescue();
                Assert.True(Battle.Session.isAllyUnlocked(AllyDescriptor.AType.UNKILLABLE_GIRL));
                Battle.FlyTo(-200f, 0f);
                Battle.Hunt(30f, () => Battle.Manager.showingDialogs);
                Assert.Contains("text: Hi! Thanks!", Battle.Screen());
                Battle.WaitOutDialogs();
                Battle.Hunt(120f, () => level.bossSpawned);
                // The boss comes only once every wave is flown.
                Assert.Equal(0, level.wavesLeft);
                Assert.Contains("text: Warning: boss approaching!", Battle.Screen());
                var boss = Boss<ShieldedBoss>(level);
                // over its shield, then wherever its cannons take it
                FireAt(() => boss.transform.position + new Vector3(0f, boss.shield.activeInHierarchy ? 40f : 0f), 60f, () => boss.damageable.isDead);
                Battle.Run("wait 3");
            });

            // The whole captured text is compared, so any other Steam line printed during the
            // fight fails the test.
            Assert.Equal("Steam: achievement achievement_boss_6_dead set", steam);
            // Six award orbs, as after the first level's boss.
            Assert.Equal(6, Battle.Find("Award").Length);
        }

        [Fact]
        public void ShieldTakesTheShotsAtTheBossUntilABashEndsWithItUnderFourFifthsThenItsCannonsOpen()
        {
            var level = Assert.IsType<GroundLevel2Manager>(Behind(5));
            level.wavesLeft = 1;                                    // the next wave is the boss
            var boss = Boss<ShieldedBoss>(level);
            // Level with the middle, so shots fired straight ahead reach the boss.
            Battle.FlyTo(Battle.Ship.transform.position.x, 0f);
            Battle.Run("wait 1");                                   // the shots fired before it came have flown
            float hp = boss.damageable.getHp();

            // Nine seconds straight at its body: the shield takes every shot, so hp is unchanged.
            FireAt(() => boss.transform.position, 9f);
            Assert.Equal(hp, boss.damageable.getHp());
            Assert.True(boss.shield.activeSelf);
            // An exact float comparison: the crates come in at y of 136 above or below the middle.
            Assert.Contains(Battle.Find("Crate"), c => Mathf.Abs(c.transform.position.y) == 136f);   // summoned while it bashes

            // Aiming 40 above clears the shield; 30 seconds at most.
            FireAt(() => boss.transform.position + new Vector3(0f, 40f), 30f, () => !boss.shield.activeSelf);
            Assert.InRange(boss.damageable.getHpPercentage(), 0f, 0.8f);
            Assert.True(boss.stage2weapons.activeSelf);
        }

        [Fact]
        public void CrateDriftsAwayFromItsBurningEnginesAndFallsApartWithTheLast()
        {
            Battle.Start(tutorial: true);
            // SpawnBox is called on the sixth level's manager directly, while the tutorial runs.
            Battle.Manager.gameLevels[5].GetComponent<GroundLevel2Manager>().SpawnBox(true);
            var crate = Battle.Find("Crate").Single().GetComponent<FlyingCrate>();
            Battle.Run("wait 1");
            // After one second the crate stands at (340, 85), within a unit.
            Near(new Vector3(340f, 85f), crate.transform.position);

            crate.topEngine.TakeDamage(crate.topEngine.maxhp);
            Battle.Run("wait 1");
            // With the top engine out it moves 50 left and 50 up in the next second.
            Near(new Vector3(290f, 135f), crate.transform.position);
            crate.rightEngine.TakeDamage(crate.rightEngine.maxhp);
            crate.bottomEngine.TakeDamage(crate.bottomEngine.maxhp);
            // No frame runs before this check: the last engine's damage removes the crate at once.
            Assert.Empty(Battle.Find("Crate"));
        }

        /// <summary>
        /// Within one unit, so small frame-step drift does not fail the position checks.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.InRange(Vector3.Distance(expected, actual), 0f, 1f);

        [Fact]
        public void FirstBaseLevelRunsItsWavesAndMineFieldsToTheSpiderWhoseFallReachesSteam()
        {
            var level = Assert.IsType<BaseLevel1Manager>(Behind(6));

            string steam = Steam(() =>
            {
                // Find matches by prefix, so the prefab's name also finds its clones.
                string mine = Battle.Manager.spaceBaseMine.name;
                Battle.Hunt(30f, () => Battle.Find(mine).Length > 0);
                // With the fixed seed a field holds between 40 and 96 mines.
                Assert.InRange(Battle.Find(mine).Length, 40, 96);            // a field of mines drifting in
                Battle.Hunt(150f, () => level.bossSpawned);
                Assert.Equal(0, level.wavesLeft);
                var spider = Boss<SpiderBoss>(level);
                // The eyes go first; the pilot is only hunted once none is active.
                Battle.Hunt(60f, () => spider.activeEyes == 0, "Eye");
                Battle.Hunt(60f, () => spider.curState == SpiderBoss.BossState.DEAD, "Pilot");
                Battle.Run("wait 7");
            });

            Assert.Equal("Steam: achievement achievement_boss_7_dead set", steam);
            Assert.Equal(6, Battle.Find("Award").Length);
        }

        [Fact]
        public void SpiderPilotOpensOnlyOnceEveryEyeIsOutEachEyeCallsAFighterAndThenItCharges()
        {
            var level = Assert.IsType<BaseLevel1Manager>(Behind(6));
            level.wavesLeft = 0;
            var spider = Boss<SpiderBoss>(level);
            // Time for the spider to come into place before anything is fired at it.
            Battle.Run("wait 2.5");
            Damageable pilot = spider.mainDamageableForStats;

            FireAt(() => pilot.transform.position, 1f);             // between the eyes
            // While the eyes are open the pilot takes no damage.
            Assert.Equal(pilot.maxhp, pilot.getHp());
            int fighters = TargetingFighters();
            foreach (Damageable eye in spider.eyes) eye.TakeDamage(eye.maxhp);
            // One more targeting fighter for each eye put out.
            Assert.Equal(fighters + spider.eyes.Length, TargetingFighters());
            // The stage change is only seen after two frames.
            Battle.Frames(2);

            Assert.Equal(SpiderBoss.BossState.STAGE2, spider.curState);
            Assert.True(spider.Stage2Weapons.activeSelf);
            Assert.False(spider.Stage1Weapons.activeSelf);
            FireAt(() => pilot.transform.position, 1f);
            Assert.True(pilot.getHp() < pilot.maxhp);
            Battle.Run("wait 5.5");                                 // braced, then the lunge
            // After the lunge the spider stands between x -120 and 0.
            Assert.InRange(spider.transform.position.x, -120f, 0f);
        }

        [Fact]
        public void ShipShotDownInTheSpiderFightShowsTheDefeatMenuWithTheBossReached()
        {
            var level = Assert.IsType<BaseLevel1Manager>(Behind(6));
            level.wavesLeft = 0;
            Boss<SpiderBoss>(level);
            Damageable ship = Battle.Ship.GetComponent<Damageable>();

            ship.TakeDamage(ship.maxhp * 2f);                       // through its armour
            // Four seconds for the ship's fall and the menu, as in the first level's defeat test.
            Battle.Run("wait 4");

            DefeatMenu defeat = level.eventManager.dMenu;
            Assert.True(defeat.isActiveAndEnabled);
            Assert.InRange(defeat.progressBar.fillAmount, 0f, 1f);
            // A white portrait marks a boss that was reached.
            Assert.Equal(Color.white, defeat.bossPortrait.color);    // the boss was reached
            Assert.Equal(level.spawnedBossReference.GetComponent<SpriteRenderer>().sprite, defeat.bossPortrait.sprite);
        }

        /// <summary>
        /// Fighters are told from other units by their TargetingEnemy component.
        /// </summary>
        static int TargetingFighters() => Battle.Units().Count(u => u.GetComponent<TargetingEnemy>() != null);

        [Fact]
        public void SecondBaseLevelRunsItsWavesBarricadesAndMissilesToTheKingWhoseFallReachesSteam()
        {
            var level = Assert.IsType<BaseLevel2Manager>(Behind(7));
            // The final battle theme is already playing once the level is entered.
            Assert.Same(MusicHolder.instance.finalBattleTheme, MusicHandler.currentHandler.musicSource.clip);

            string steam = Steam(() =>
            {
                MasterLevelManager m = Battle.Manager;
                // Both a carrier missile and a shooting barricade must be seen within the same
                // minute.
                Battle.Hunt(60f, () => Battle.Find(m.carrierMissilePrefab.name).Length > 0 && Battle.Find(m.shootingBarricadePrefab.name).Length > 0);
                Battle.Hunt(120f, () => level.bossSpawned);
                Assert.Contains("text: Warning: final boss approaching!", Battle.Screen());
                var king = Boss<FinalBoss>(level);
                Battle.Hunt(60f, () => king.damageable.isDead, "FinalBoss");
            });

            Assert.Equal("Steam: achievement achievement_boss_8_dead set", steam);
        }

        /// <summary>The ending's orbs: survival only beside destruction, and only with more than three allies known in
        /// full (the test's own doing, past the demo's two).</summary>
        [Theory]
        [InlineData(false, 3, "Mission complete: destruction.", "achievement_death_ending")]
        [InlineData(true, 4, "Mission complete: survival.", "achievement_happy_ending")]
        public void FinalBossDownTheFleetPicksAnEndingOrbAndTheGameIsComplete(bool survival, int knownAllies, string text, string achievement)
        {
            var level = Assert.IsType<BaseLevel2Manager>(Behind(7));
            level.wavesLeft = 0;                                    // the waves flown: the next one is the king
            // Allies 1 to knownAllies: three known in full give only destruction, four give
            // survival as well.
            for (int a = 1; a <= knownAllies; a++) Battle.Session.allyUnlockStatus[a] = AllyDescriptor.AllyUnlockStatus.KNOW_ALL;
            Damageable king = Boss<Damageable>(level);
            Battle.Run("wait 4");                                   // in its place
            // One hit of its full maxhp brings the king down.
            king.TakeDamage(king.maxhp);
            Battle.WaitOutDialogs();
            Battle.Run("wait 2.5");

            // Survival adds a second orb beside destruction's.
            Assert.Equal(survival ? 2 : 1, Battle.Find("Award").Length);
            string screen = Battle.Screen();
            Assert.Contains("text: Ending: destruction", screen);
            Assert.Equal(survival, screen.Contains("text: Ending: survival"));

            string steam = Steam(() =>
            {
                // The survival orb is taken 85 above the middle; destruction's lies at the middle.
                Battle.FlyTo(0f, survival ? 85f : 0f);
                Battle.Run("press Pickup");
                // At most 40 rounds of lines and half a second each, so about 20 seconds of game
                // time plus the lines.
                for (int i = 0; i < 40 && !level.gameCompleteMenu.isActiveAndEnabled; i++)
                {
                    Battle.WaitOutDialogs();
                    Battle.Run("wait 0.5");
                }
            });

            Assert.Equal($"Steam: achievement {achievement} set", steam);
            // The game complete menu stops time.
            Assert.Equal(0f, Time.timeScale);
            screen = Battle.Screen();
            Assert.Contains("text: " + text, screen);
            Assert.Contains("item Backtotitle (selected)", screen);
            Assert.Contains(Battle.Session.leaderboard.records, r => r.score == Battle.Session.currentScore);
            Assert.False(Battle.Session.gameInProgress);
            // Attack takes the selected Back to title.
            Battle.Run("press Attack");
            Battle.Run("wait 0.1");
            Assert.Equal("TitleScreen", SceneManager.GetActiveScene().name);
        }
    }
}
