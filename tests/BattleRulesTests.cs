/*
 * Drives whole battles through the Battle helper and checks game rules by their visible effects:
 * bullet damage under each difficulty, wave counts and spawn limits, combo scoring, armoured ship
 * speed, conversations, background drift and camera shake, bullet and enemy pooling, and which
 * targets a shot may hurt. Each test starts a battle with Battle.Start, sometimes editing the
 * session first through its prepare callback. It then advances time with scripted commands such as
 * hold, wait and axis, or with Battle.Frames, and reads the outcome back from the manager, the
 * session and the spawned objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the battle's jobs rest on, in the tutorial's quiet first seconds.</summary>
    public class BattleRulesTests
    {
        /// <summary>
        /// Each row gives the damage one player bullet should deal and the ship's maximum health
        /// under that difficulty. The transport is expected to start at 8 health, so easy leaves it
        /// at 6.5 and normal or insane leave it at 7.
        /// </summary>
        [Theory]
        [InlineData(Session.DIFFICULTY_MODE.EASY, 1.5f, 30f)]
        [InlineData(Session.DIFFICULTY_MODE.NORMAL, 1f, 20f)]
        [InlineData(Session.DIFFICULTY_MODE.INSANE, 1f, 20f)]
        public void BulletTakesItsDamageWithTheSessionsModifiersAndGoesBackToThePool(Session.DIFFICULTY_MODE difficulty, float damage, float shipHp)
        {
            Battle.Start(tutorial: true, difficulty: difficulty);
            // The transport is placed at the origin, where the test expects it to sit in the
            // ship's line of fire.
            Damageable enemy = Battle.Enemy(Battle.Manager.transportPrefab, 0f, 0f);

            // A tenth of a second of held fire must release exactly one bullet. The half second
            // after it lets that bullet reach the enemy and drop out of Battle.Bullets once it has
            // hit.
            Battle.Run("hold Attack 0.1");
            Assert.Single(Battle.Bullets());
            Battle.Run("wait 0.5");

            Assert.Equal(8f - damage, enemy.getHp());
            Assert.Empty(Battle.Bullets());
            Assert.Equal(shipHp, Battle.Ship.GetComponent<Damageable>().maxhp);   // easy mode's ships last half again
        }

        /// <summary>
        /// Read down the rows: going from easy to normal adds a wave and raises the small-unit
        /// limit from 1 to 4. Insane doubles that limit to 8 and halves both spawn delays to 6. A
        /// known owl ally on normal adds one more wave and halves only the minor delay.
        /// </summary>
        [Theory]
        [InlineData(Session.DIFFICULTY_MODE.EASY, false, 4, 1, 12f, 12f)]
        [InlineData(Session.DIFFICULTY_MODE.NORMAL, false, 5, 4, 12f, 12f)]
        [InlineData(Session.DIFFICULTY_MODE.INSANE, false, 5, 8, 6f, 6f)]
        [InlineData(Session.DIFFICULTY_MODE.NORMAL, true, 6, 4, 6f, 12f)]
        public void WavesAndSpawnLimitsFollowTheDifficultyAndTheTeam(Session.DIFFICULTY_MODE difficulty, bool owlKnown, int waves, int smallUnits, float minorDelay, float majorDelay)
        {
            // four waves, a minor spawn each 3 s, a major one each 6 s, twice as slow below insane, twice again with no ally
            Battle.Start(difficulty: difficulty, prepare: s =>
            {
                // Rows without the owl keep the default session. Otherwise the owl's unlock status
                // is raised to KNOW_ALL before player 0 selects it.
                if (!owlKnown) return;
                s.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] = AllyDescriptor.AllyUnlockStatus.KNOW_ALL;
                s.players[0].SelectAlly(0, AllyDescriptor.AType.OWL_BRUTE);
            });
            // The values are read right after Start, before any frame runs, so wavesLeft is the
            // level's full count.
            GenericLevelManager level = Battle.Manager.activeLevel;

            Assert.Equal(waves, level.wavesLeft);
            Assert.Equal(smallUnits, level.getSmallUnitAmountLimit());
            Assert.Equal(minorDelay, level.getMinorSpawnDelay());
            Assert.Equal(majorDelay, level.getMajorSpawnDelay());
        }

        [Fact]
        public void MinorWavesComeWhileFewUnitsAreLeftAndStrongOnesWaitForTheBigUnit()
        {
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY);
            // The wait and the Attack press get past the opening, and WaitOutDialogs clears any
            // dialog so that spawning can begin.
            Battle.Run("wait 1");
            Battle.Run("press Attack");
            Battle.WaitOutDialogs();
            GenericLevelManager level = Battle.Manager.activeLevel;

            // After a single frame the first spawn already exceeds the limit, which is 1 on easy
            // in the previous test. The limit therefore decides when a minor wave may start, not
            // how many units it brings.
            Battle.Frames(1);
            Assert.True(Battle.Manager.smallUnits > level.getSmallUnitAmountLimit());   // a row or three at once
            int units = Battle.Manager.smallUnits;
            // Thirty frames, half a second at 60 frames per second, must add no units while the
            // count is still above the limit.
            Battle.Frames(30);
            Assert.True(Battle.Manager.smallUnits <= units);                               // no more while they live

            // Setting bigUnits by hand stands for one live big unit, and with it the level must
            // refuse strong enemies.
            Battle.Manager.bigUnits = 1;
            Assert.False(level.canSpawnStrongEnemies());
        }

        [Fact]
        public void ComboGrowsWithTheScoreAndAHitOnTheShipWearsItDown()
        {
            Battle.Start(tutorial: true);
            Session session = Battle.Session;
            Damageable ship = Battle.Ship.GetComponent<Damageable>();

            Battle.Manager.IncreaseScore(100);                   // x1.5 in normal mode fills the gauge and more
            // The first 100 points become 100 × 1.5 × combo 1 = 150, and the combo rises to 2.
            Assert.Equal((150ul, 2ul), (session.currentScore, session.comboMeter));
            Battle.Manager.IncreaseScore(100);
            // The second 100 points add 100 × 1.5 × 2 = 300, for a total of 450 and a combo of 3.
            Assert.Equal((450ul, 3ul), (session.currentScore, session.comboMeter));
            // A frame runs before the screen is read, so the shown multiplier can catch up to x3.
            Battle.Frames(1);
            Assert.Contains("text: x3", Battle.Screen());

            // One hit costs a whole combo level, from 3 to 2, and leaves the fill at 0.7.
            ship.TakeDamage(1f);
            Assert.Equal(2ul, session.comboMeter);
            Assert.Equal(0.7f, session.comboFill, 4);
            ship.TakeDamage(1f);                                  // the flash after a hit shields it
            Assert.Equal(0.7f, session.comboFill, 4);
            // Half a second later the shield has passed, so the third hit counts. The combo stays
            // at 2 and the fill falls by 0.2 to 0.5, rounded to four places for the comparison.
            Battle.Run("wait 0.5");
            ship.TakeDamage(1f);
            Assert.Equal((2ul, 0.5f), (session.comboMeter, (float)System.Math.Round(session.comboFill, 4)));
        }

        [Fact]
        public void HeavyArmourSlowsTheShipByATenth()
        {
            // The heavy armour pickup is added to player 0's selection before the battle is built.
            Battle.Start(tutorial: true, prepare: s => s.players[0].selectedPickups.Add(PickupDescriptor.PICKUP_TYPE.HEAVILY_ARMORED));
            Battle.Run("axis \"Move Horizontal\" 1 0.5");         // up to full speed
            float x = Battle.Ship.transform.position.x;

            // Over 0.2 s at full speed the ship must cover 0.2 × 270 = 54 units, within one
            // decimal place.
            Battle.Run("axis \"Move Horizontal\" 1 0.2");

            Assert.Equal(0.2f * 270f, Battle.Ship.transform.position.x - x, 1);
        }

        [Fact]
        public void ConversationShowsItsLinesOneByOneThenCallsBack()
        {
            Battle.Start();
            Battle.Run("wait 1");
            Battle.Run("press Attack");
            Battle.WaitOutDialogs();
            int called = 0;

            // The conversation has two lines, each giving a speaker key, a portrait and a text
            // key. The false flag and a callback that counts its calls follow the lines.
            Battle.Manager.eventManager.StartConversation(new ConversationManager.Converastion(new[]
            {
                new ConversationManager.ConversationLine("robo_name", "robo_normal", "tutorial_start_1"),
                new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_start_2"),
            }, false, () => called++));
            // The first line appears at once, already translated from its key.
            Assert.Contains("text: Where am I?", Battle.Screen());
            // After 2.1 s the second speaker is on screen, but the callback has not run because
            // lines remain.
            Battle.Run("wait 2.1");
            Assert.Contains("text: Simulation AI", Battle.Screen());
            Assert.Equal(0, called);
            // Four more seconds end the conversation: the callback has run exactly once and the
            // dialog flag is cleared.
            Battle.Run("wait 4");

            Assert.Equal(1, called);
            Assert.False(Battle.Manager.showingDialogs);
        }

        [Fact]
        public void LevelBackgroundDriftsFrameByFrameAndAShakenCameraComesBack()
        {
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY);
            Battle.Run("wait 1");
            Battle.Run("press Attack");
            var level = (SpaceLevel1Manager)Battle.Manager.activeLevel;
            // The cloud is the first SpriteRenderer under the parallax holder, and the ground tile
            // is the first tile of the active parallax layer.
            Transform nebula = level.mainSpaceBackground.transform, cloud = level.parallaxHolder.GetComponentInChildren<SpriteRenderer>().transform;
            TileBackgroundLayer ground = level.activeParallax.GetComponentInChildren<TileBackgroundLayer>();
            Transform tile = ground.tiles[0].transform;
            Vector3 n0 = nebula.position, c0 = cloud.position, t0 = tile.position;

            // One frame is 1/60 s. The nebula moves left 2 units per second, about 0.033 units per
            // frame, while the tile and the cloud move by their own speeds divided by 60.
            Battle.Frames(1);
            Assert.Equal(n0.x - 2f / 60f, nebula.position.x, 3);
            Assert.Equal(t0.x + ground.speed / 60f, tile.position.x, 3);
            Assert.Equal(c0.x + level.parallaxHolder.cloudSpeed / 60f, cloud.position.x, 3);
            // A second frame doubles the cloud's shift, so the drift builds up frame by frame.
            Battle.Frames(1);
            Assert.Equal(c0.x + 2f * level.parallaxHolder.cloudSpeed / 60f, cloud.position.x, 3);

            // After the shake is called with 8 and 0.5, the camera must leave its rest point at
            // (0, 0, -10) within two frames and be back on it exactly after half a second.
            Camera camera = Camera.main;
            EffectDirector.activeDirector.camera.Shake(8f, 0.5f);
            Battle.Frames(2);
            Assert.NotEqual(new Vector3(0f, 0f, -10f), camera.transform.position);
            Battle.Run("wait 0.5");
            Assert.Equal(new Vector3(0f, 0f, -10f), camera.transform.position);
        }

        [Fact]
        public void WiggleShiftsAnObjectAlongItsOwnAxesWhileItIsDrawnAndPutsItBackAfter()
        {
            Battle.Start(tutorial: true);
            // A new object starts at the origin.
            var wiggle = new GameObject("Wiggle").AddComponent<HorizontalWiggle>();
            wiggle.transform.rotation = Quaternion.Euler(0f, 0f, 90f);   // its own right is the view's up
            var drawn = new List<Vector3>();
            // FrameEnd records the position as each frame would draw it. The handler is removed in
            // finally so that a failed wait does not leave it on the shared loop.
            Action draw = () => drawn.Add(wiggle.transform.position);
            PlayerLoop.FrameEnd += draw;
            try { Battle.Run("wait 0.5"); }
            finally { PlayerLoop.FrameEnd -= draw; }

            // With the 90-degree turn, motion along the object's own right shows only in y, so x
            // stays 0. Once the run ends, the object must sit back at the origin.
            Assert.Contains(drawn, p => p.y > 1f);
            Assert.All(drawn, p => Assert.Equal(0f, p.x, 3));
            Assert.Equal(0f, wiggle.transform.position.magnitude, 3);
        }

        [Fact]
        public void BulletPassesThroughShipsOfItsOwnSide()
        {
            // The second ship and the enemy stand on the same line y = -75, 200 units apart.
            Battle.Start(tutorial: true, players: 2);
            GameObject second = Battle.Manager.playerShips[1];
            second.transform.position = new Vector3(-100f, -75f);
            Damageable enemy = Battle.Enemy(Battle.Manager.transportPrefab, 100f, -75f);

            Battle.Run("hold Attack 0.1");
            Battle.Run("wait 0.6");

            // The ally keeps full health, and the enemy loses one point, going from 8 to 7.
            Damageable passed = second.GetComponent<Damageable>();
            Assert.Equal(passed.maxhp, passed.getHp());
            Assert.Equal(7f, enemy.getHp());
        }

        [Fact]
        public void EnemyOutOfViewTakesNoDamage()
        {
            Battle.Start(tutorial: true);
            Damageable enemy = Battle.Enemy(Battle.Manager.transportPrefab, 420f, 0f);
            // One frame lets the enemy settle before the bullet is fired.
            Battle.Frames(1);

            // A bullet made from the ship's own prefab is taken from the pool at x = 380 and shot
            // with 270 and 300. The enemy is 40 units further along, at x = 420.
            GameObject bulletPrefab = Battle.Ship.GetComponentInChildren<UbhLockOnShot>().m_bulletPrefab;
            UbhObjectPool.instance.GetBullet(bulletPrefab, new Vector3(380f, 0f), Quaternion.identity).Shot(270f, 300f, 0f);
            Battle.Run("wait 0.3");

            Assert.Empty(Battle.Bullets()); // it reached the enemy
            // Health is still 8 even though the bullet has gone, so the enemy outside the view
            // took no damage.
            Assert.Equal(8f, enemy.getHp());
        }

        [Fact]
        public void EnemyLeavingTheViewGoesBackToThePoolAndIsUsedAgain()
        {
            Battle.Start(tutorial: true);
            // The fourth argument, 400, is given only here. Within two seconds the fighter must
            // have left the view and been switched off.
            Damageable fighter = Battle.Enemy(Battle.Manager.basicFighterPrefab, 300f, 150f, 400f);

            Battle.Run("wait 2");
            Assert.False(fighter.gameObject.activeSelf);

            // Asking for the same prefab again must return the very same Damageable, so the pool
            // reused the inactive object.
            Assert.Same(fighter, Battle.Enemy(Battle.Manager.basicFighterPrefab, 300f, 150f));
        }

        /// <summary>
        /// Yields one case for each value of the weapon enum, so a new weapon type is tested
        /// without editing the theory.
        /// </summary>
        public static IEnumerable<object[]> Weapons() => Enum.GetValues<WeaponDescriptor.WEAPON_TYPE>().Select(w => new object[] { w });

        /// <summary>Every weapon in BonusHandler's arrays, guns, railgun and lasers alike, equipped as a pickup or the
        /// ship's default would be, hurts what stands in front of the ship.</summary>
        [Theory]
        [MemberData(nameof(Weapons))]
        public void EveryWeaponHitsWhatIsInFront(WeaponDescriptor.WEAPON_TYPE type)
        {
            Battle.Start(tutorial: true);
            Battle.Manager.bonusHandler.EquipWeapon(type, Battle.Ship.GetComponent<ShipControls>());
            GameObject barricade = Battle.Manager.gameLevels[0].GetComponent<SpaceLevel1Manager>().barricadePrefab;
            // The first level's barricade is the target, placed at the origin with angle 0. A full
            // second of fire gives slower weapons time to land a hit.
            Damageable target = Battle.Enemy(barricade, 0f, 0f, angle: 0f);

            Battle.Run("hold Attack 1");

            // Equipping must also record the weapon as player 0's selection in the session.
            Assert.Equal(type, Battle.Session.players[0].selectedWeapon);
            Assert.True(target.getHp() < target.maxhp, type + " did not hit");
        }

        /// <summary>A weapon whose component is turned off holds its fire; turned on again it fires.</summary>
        [Theory]
        [InlineData(WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL)]
        [InlineData(WeaponDescriptor.WEAPON_TYPE.HITSCANGUN)]
        public void WeaponTurnedOffHoldsItsFire(WeaponDescriptor.WEAPON_TYPE type)
        {
            Battle.Start(tutorial: true);
            Battle.Manager.bonusHandler.EquipWeapon(type, Battle.Ship.GetComponent<ShipControls>());
            // A frame runs after equipping and before the WeaponRegistrator is looked up among the
            // ship's children.
            Battle.Frames(1);
            WeaponRegistrator weapon = Battle.Ship.GetComponentInChildren<WeaponRegistrator>();
            GameObject barricade = Battle.Manager.gameLevels[0].GetComponent<SpaceLevel1Manager>().barricadePrefab;
            Damageable target = Battle.Enemy(barricade, 0f, 0f, angle: 0f);

            // While the component is disabled, a second of held fire must leave the barricade at
            // full health.
            weapon.enabled = false;
            Battle.Run("hold Attack 1");
            Assert.Equal(target.maxhp, target.getHp());

            weapon.enabled = true;
            Battle.Run("hold Attack 1");
            Assert.True(target.getHp() < target.maxhp);
        }
    }
}
