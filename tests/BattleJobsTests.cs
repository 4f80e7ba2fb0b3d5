/*
 * Plays whole battles through the Battle helpers. Each test restarts the program fresh with
 * Battle.Start, drives it with typed commands such as press, axis, hold and wait, and steers the
 * ship with Steer, FlyTo and Hunt. It then checks the Session, the MasterLevelManager and the
 * lines the screen command prints. Some tests set level state directly (wavesLeft, levelNum,
 * damage) to reach a moment without playing up to it. Start seeds Unity's random generator with 1
 * before loading the scene, and any exception line the game logs fails the running test through
 * the console watch.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The battle's jobs, played as typed commands and stick moves would play them.</summary>
    public class BattleJobsTests
    {
        /// <summary>
        /// The tutorial in order: moving, three coins, shooting up to a score of 24, the formation
        /// drone, the special, then the end pickup. After it the tutorial flag is cleared and the
        /// same BattleScene carries on with the first level's manager.
        /// </summary>
        [Fact]
        public void TutorialWalksThroughItsStepsAndLoadsTheFirstLevel()
        {
            Battle.Start(tutorial: true);
            Battle.WaitOutDialogs();
            Assert.Contains("text: Move with WASD/Arrow keys", Battle.Screen());
            Battle.Run("press Special");                        // early: the special lesson still waits for its own

            Battle.Run("axis \"Move Horizontal\" 1 1.5");       // three coins in a row
            Battle.WaitOutDialogs();
            Assert.True(Battle.Session.currentScore > 8);
            // The ship goes back towards the left first because Targets only counts enemies more
            // than 20 units ahead of it, so the lesson's enemies must lie to its right.
            Battle.FlyTo(-200f, 0f);
            // Hunt stays level with the first target and holds Attack. It stops once the score
            // reaches 24 or after 30 seconds, which is 1800 frames at the 60 a second Steer
            // counts.
            Battle.Hunt(30f, () => Battle.Session.currentScore >= 24);
            Battle.WaitOutDialogs();

            // Entry 0 of player 0's list is skipped here and in the tests below, where the allies
            // are read from index 1 on.
            Assert.Single(Battle.Manager.allies[0].Skip(1));   // the drone for the formation lesson
            Battle.Run("press \"Formation Change\"");
            Battle.Run("wait 0.3");
            Battle.WaitOutDialogs();
            Assert.Matches("text: Press .* to use your special", Battle.Screen());
            Battle.Run("press Special");
            Battle.Run("wait 0.1");
            Battle.WaitOutDialogs();

            // The end of the tutorial is taken like a rescue: fly to the middle of the view and
            // press Pickup.
            Assert.Single(Battle.Find("TutorialEnd"));
            Battle.FlyTo(0f, 0f);
            Battle.Run("press Pickup");
            Battle.Run("wait 0.1");
            Battle.WaitOutDialogs();
            // The same 2.5 seconds the perk test waits after its pickup before the next level is
            // in place.
            Battle.Run("wait 2.5");

            Assert.False(Battle.Session.settings.playTutorial);
            Assert.Equal("BattleScene", SceneManager.GetActiveScene().name);
            Assert.IsType<SpaceLevel1Manager>(Battle.Manager.activeLevel);
        }

        /// <summary>
        /// On easy mode the wave count starts at levelWaveAmount. Hunting transports brings the
        /// priest's rescue halfway through, and taking it unlocks the priest and starts a
        /// conversation. Hunting on then reaches the boss warning with no waves left.
        /// </summary>
        [Fact]
        public void FirstLevelRunsItsWavesRescuesThePriestWithItsConversationAndWarnsOfTheBoss()
        {
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY);
            var level = Assert.IsType<SpaceLevel1Manager>(Battle.Manager.activeLevel);
            Assert.Equal(level.levelWaveAmount, level.wavesLeft);   // easy mode adds no wave
            Battle.Run("wait 13");                                 // the intro played out
            Assert.Contains("text: Objective: rescue someone.", Battle.Screen());
            Battle.WaitOutDialogs();

            // Transport is the wanted kind, so transports rank first among targets and the ship
            // keeps level with them while firing.
            Battle.Hunt(60f, () => Battle.Find("Rescue_priest").Length > 0, "Transport");
            // Integer division sets the halfway point: with 7 waves the rescue comes with 3 left,
            // and with 8 waves it comes with 4 left.
            Assert.Equal(level.levelWaveAmount / 2, level.wavesLeft);
            Assert.False(level.parallaxHolder.cloudsEnabled);       // the sky clears for the rescue
            // TakeRescue waits 3 seconds for the pickup to drift to the middle, flies there and
            // presses Pickup.
            Battle.TakeRescue();
            Assert.True(Battle.Session.isAllyUnlocked(AllyDescriptor.AType.ALLIGATOR_PRIEST));
            Battle.Hunt(30f, () => Battle.Manager.showingDialogs);
            // After Attack the first line is still shown half a second later, and the second line
            // only follows 2 seconds on, so lines advance on their own time.
            Battle.Run("press Attack");
            Battle.Run("wait 0.5");
            Assert.Contains("text: You rescued me.", Battle.Screen());    // Attack does not close a line
            Battle.Run("wait 2");
            Assert.Contains("text: Thank you. I will fly with you.", Battle.Screen());

            Battle.WaitOutDialogs();
            Battle.Hunt(60f, () => level.bossSpawned);
            string screen = Battle.Screen();
            Assert.Contains("text: WARNING", screen);
            Assert.Contains("text: Warning: boss approaching!", screen);
            Assert.Equal(0, level.wavesLeft);
            Battle.Run("wait 5");                                  // what still drifts across leaves, and nothing new comes
            Assert.Empty(level.parallaxHolder.GetComponentsInChildren<SpriteRenderer>());
        }

        /// <summary>
        /// With the priest unlocked and chosen from the start, the middle wave brings a weapon
        /// transport and a talk. That talk sets the player's bond with the priest to 1.
        /// </summary>
        [Fact]
        public void WithThePriestAlongTheMidLevelBringsAWeaponTransportAndAPlotTalkThatAdvancesTheirBond()
        {
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY, allies: AllyDescriptor.AType.ALLIGATOR_PRIEST);
            // Pressing Attack one second in skips the level intro, as FirstLevelAtItsLastWave also
            // does.
            Battle.Run("wait 1");
            Battle.Run("press Attack");
            Battle.WaitOutDialogs();
            GenericLevelManager level = Battle.Manager.activeLevel;
            // For example, with levelWaveAmount 8 this sets wavesLeft to 5. The next wave then
            // leaves 4, the same halfway point the rescue test saw.
            level.wavesLeft = level.levelWaveAmount / 2 + 1;        // the first waves flown: the next one is the middle

            Battle.Hunt(30f, () => Battle.Manager.showingDialogs);
            Assert.Contains("text: Good to have you with us.", Battle.Screen());
            Assert.Single(Battle.Find("Transport").Concat(Battle.Find("WeaponCrate")));   // flying in, or shot down and dropping its weapon
            Battle.WaitOutDialogs();

            // Read by row PLAYER and column ALLIGATOR_PRIEST: the player's bond with the priest.
            Assert.Equal(1, Battle.Session.allyProgress[(int)AllyDescriptor.AType.PLAYER][(int)AllyDescriptor.AType.ALLIGATOR_PRIEST]);
        }

        /// <summary>The first level begun, its intro skipped and its waves flown: the next one is the boss.</summary>
        static GenericLevelManager FirstLevelAtItsLastWave()
        {
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY);
            Battle.Run("wait 1");
            Battle.Run("press Attack");
            Battle.WaitOutDialogs();
            GenericLevelManager level = Battle.Manager.activeLevel;
            // One wave is left, not zero, so the tests below see that last wave counted down to 0
            // before any boss comes.
            level.wavesLeft = 1;
            return level;
        }

        /// <summary>
        /// A guardship brought in before the last wave holds the boss back after it. Shooting at
        /// its platform turrets until the boss spawns shows the boss waits for it.
        /// </summary>
        [Fact]
        public void LastWaveFlownWhileABigUnitIsAboutBringsTheBossOnceItIsDown()
        {
            GenericLevelManager level = FirstLevelAtItsLastWave();
            Battle.Manager.SpawnGuardShip(400f, 0f, 150f, 0f);

            Battle.Run("wait 13");
            Assert.Equal((0, false), (level.wavesLeft, level.bossSpawned));   // no boss while the guardship is about
            // PlatformTurret ranks first, so the ship keeps level with the guardship's turrets.
            Battle.Hunt(60f, () => level.bossSpawned, "PlatformTurret");
            Assert.True(level.bossSpawned);
        }

        [Fact]
        public void BossFallsThenAPerkTakenEndsTheLevelWhichSavesAndLoadsTheNext()
        {
            GenericLevelManager level = FirstLevelAtItsLastWave();

            string printed = Battle.Printed(() => Battle.Hunt(120f, () => Battle.Find("Award").Length > 0, "Turret"));
            // Compared with == so that UnityEngine.Object's own equality counts the destroyed boss
            // as null.
            Assert.True(level.spawnedBossReference == null);
            Assert.Contains("Steam: achievement achievement_boss_1_dead set", printed);
            Assert.Equal(6, Battle.Find("Award").Length);
            GameObject award = Battle.Find("Award")[0];
            PickupDescriptor.PICKUP_TYPE perk = award.GetComponent<BonusPickup>().activePickup.type;
            // The screen lists the first award's perk by its translated name followed by " : ".
            Assert.Contains($"text: {TranslationHandler.Translate(PickupDescriptor.BONUS_LIST[perk].name)} : ", Battle.Screen());
            Battle.FlyTo(award.transform.position.x, award.transform.position.y);
            Battle.Run("press Pickup");
            // The perk is checked as an array of exactly that one perk.
            Assert.Equal(new[] { perk }, Battle.Session.players[0].selectedPickups);
            Battle.Run("wait 2.5");

            // levelNum 1 and gameLevels[1] are both the second level, counted from 0.
            Assert.Equal(1, Battle.Session.levelNum);
            Assert.Same(Battle.Manager.gameLevels[1].GetComponent<GenericLevelManager>(), Battle.Manager.activeLevel);
            // A restart that is not fresh reads back the saved session. The level number and perk
            // found there show that ending the level saved them.
            Program.Restart(fresh: false);
            Assert.Equal(1, Battle.Session.levelNum);
            Assert.Equal(new[] { perk }, Battle.Session.players[0].selectedPickups);
        }

        [Fact]
        public void ShipFliesOnTheStickItsBulletsKillAndEnemyBulletsHitIt()
        {
            Battle.Start(tutorial: true);
            Battle.Run("axis \"Move Vertical\" 1 0.5");
            Assert.InRange(Battle.Ship.transform.position.y, 60f, 120f);
            // Moving back down before the fighter is placed 100 units ahead at the ship's height
            // puts it in the ship's line of fire.
            Battle.Run("axis \"Move Vertical\" -1 0.3");
            Damageable fighter = Battle.Enemy(Battle.Manager.basicFighterPrefab, 100f, Battle.Ship.transform.position.y);

            Battle.Run("hold Attack 0.5");
            Assert.True(fighter.isDead);
            // 5 × 1.5 = 7.5, and the whole-number score keeps 7.
            Assert.Equal(7ul, Battle.Session.currentScore);      // 5 points, x1.5 in normal mode

            // No Attack is held from here on. Within four seconds the shooting fighter's bullets
            // must cost the ship hp, and the screen line reads hp current/max.
            Battle.Enemy(Battle.Manager.shootingFighterPrefab, 100f, Battle.Ship.transform.position.y + 60f);
            Battle.Run("wait 4");
            Damageable ship = Battle.Ship.GetComponent<Damageable>();
            Assert.True(ship.getHp() < ship.maxhp);
            Assert.Contains($"hp {ship.getHp()}/{ship.maxhp}", Battle.Screen());
        }

        /// <summary>Ships three to six lie past the demo's choice: the test picks them itself.</summary>
        [Theory]
        [InlineData(ShipDescriptor.SHIP_TYPE.BASIC)]
        [InlineData(ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE)]
        [InlineData(ShipDescriptor.SHIP_TYPE.SHIP_THREE)]
        [InlineData(ShipDescriptor.SHIP_TYPE.SHIP_FOUR)]
        [InlineData(ShipDescriptor.SHIP_TYPE.SHIP_FIVE)]
        [InlineData(ShipDescriptor.SHIP_TYPE.SHIP_SIX)]
        public void ShipSpecialSpendsTheChargeAndDoesItsOwnThing(ShipDescriptor.SHIP_TYPE type)
        {
            // The priest gives ships four and five an ally whose buff can be checked. Three points
            // of damage leave room for ship three's heal.
            Battle.Start(tutorial: true, ship: type, allies: AllyDescriptor.AType.ALLIGATOR_PRIEST);
            Damageable ship = Battle.Ship.GetComponent<Damageable>(), ally = Battle.Manager.allies[0][1];
            ship.TakeDamage(3f);
            float x = Battle.Ship.transform.position.x;
            // Bullets are counted before the special, so the ring is measured as a difference.
            int bullets = Battle.Bullets().Length;

            Battle.Run("press Special");
            Battle.Run("wait 0.2");

            // For every ship type the charge drops below MAX_CHARGE and usedSpecial reports true.
            Assert.True(Battle.Manager.specialCharges[0] < MasterLevelManager.MAX_CHARGE);
            Assert.True(Battle.Manager.usedSpecial());
            switch (type)
            {
                case ShipDescriptor.SHIP_TYPE.BASIC: Assert.True(Battle.Ship.transform.Find("Shield").gameObject.activeSelf); break;
                case ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE: Assert.Equal(bullets + 11, Battle.Bullets().Length); break; // a ring of 12 less its hole
                // The ship goes from maxhp − 3 to maxhp − 1, so two points are healed.
                case ShipDescriptor.SHIP_TYPE.SHIP_THREE: Assert.Equal(ship.maxhp - 1f, ship.getHp()); break;  // the ship heals as itself and as its fleet's first
                case ShipDescriptor.SHIP_TYPE.SHIP_FOUR:
                    // Ship four dashes more than 90 units right within 0.2 seconds.
                    Assert.True(Battle.Ship.transform.position.x > x + 90f);
                    Assert.Single(Battle.Find("FlameBurst"));
                    Assert.True(ally.hasBuff(BuffDebuff.TYPE.INVULNERABLE));
                    break;
                case ShipDescriptor.SHIP_TYPE.SHIP_FIVE:
                    Assert.Equal(5, Battle.Find("ShieldDrone").Length);
                    Assert.True(ally.hasBuff(BuffDebuff.TYPE.INVULNERABLE));
                    break;
                case ShipDescriptor.SHIP_TYPE.SHIP_SIX:
                    Assert.True(Battle.Ship.transform.Find("Shield").gameObject.activeSelf);
                    GameObject enemyBullet = Battle.Manager.shootingFighterPrefab.GetComponentInChildren<UbhBaseShot>(true).m_bulletPrefab;
                    // A bullet of the shooting fighter's own prefab is drawn from the pool 60
                    // units right of the ship and set flying with Shot, so it meets the ship's
                    // shield.
                    UbhObjectPool.instance.GetBullet(enemyBullet, Battle.Ship.transform.position + new Vector3(60f, 0f), Quaternion.identity).Shot(90f, 300f, 0f);
                    Battle.Run("wait 0.3");
                    // The ship goes from maxhp − 3 to maxhp − 2, so one point is healed.
                    Assert.Equal(ship.maxhp - 2f, ship.getHp());   // an enemy bullet on the shield heals the fleet half its damage
                    break;
            }
        }

        /// <summary>
        /// After Formation Change the two allies stand in a row behind the ship, about 40 and 80
        /// units back and level with it within 5 units.
        /// </summary>
        [Fact]
        public void FormationChangeLinesTheAlliesUpBehindTheShip()
        {
            Battle.Start(tutorial: true, allies: new[] { AllyDescriptor.AType.ALLIGATOR_PRIEST, AllyDescriptor.AType.GENTLEMAN_SNAKE });
            Battle.Run("wait 0.5");

            Battle.Run("press \"Formation Change\"");
            Battle.Run("wait 0.5");

            Vector3 ship = Battle.Ship.transform.position;
            // These are offsets from the ship, in the manager's order with entry 0 skipped.
            Vector3[] allies = Battle.Manager.allies[0].Skip(1).Select(a => a.transform.position - ship).ToArray();
            Assert.Equal(2, allies.Length);
            Assert.InRange(allies[0].x, -45f, -35f);
            Assert.InRange(allies[1].x, -85f, -75f);
            Assert.All(allies, a => Assert.InRange(a.y, -5f, 5f));
            Assert.True(Battle.Manager.changedFormation());
        }

        [Fact]
        public void TransportDropsAWeaponThatPickupEquipsAndTheSessionKeeps()
        {
            Battle.Start(tutorial: true);
            // The transport is spawned with the manager's default death callback, and this test
            // expects a weapon crate from it.
            Battle.Manager.SpawnTransport(Battle.Manager.DefaultTransportDeathCallback);
            Battle.Hunt(20f, () => Battle.Find("WeaponCrate").Length > 0);
            Battle.Run("wait 3");
            GameObject crate = Battle.Find("WeaponCrate").Single();
            // The weapon is read from the crate's pickup prefab, so the asserts follow whichever
            // weapon was dropped.
            var weapon = crate.GetComponent<WeaponPickup>().pickupPrefab.GetComponent<WeaponRegistrator>();
            Assert.InRange(crate.transform.position.x, -5f, 5f);           // brought to the middle
            Assert.Contains("pickup WeaponCrate(Clone) at (", Battle.Screen());

            Battle.FlyTo(0f, 0f);
            // FlyTo stops within 6 units of the middle, which brings the crate's tooltip up.
            Assert.Contains("text: " + weapon.wName, Battle.Screen());     // the tooltip
            Battle.Run("press Pickup");

            // The weapon lands in the session, in the ship's WeaponRegistrator and, with the crate
            // gone, nowhere else.
            Assert.Equal(weapon.wType, Battle.Session.players[0].selectedWeapon);
            Assert.Equal(weapon.wType, Battle.Ship.GetComponentInChildren<WeaponRegistrator>().wType);
            Assert.Empty(Battle.Find("WeaponCrate"));
        }

        [Fact]
        public void WeaponLeftLyingFadesOutAndComesBackSeenWhenDroppedAgain()
        {
            Battle.Start(tutorial: true);
            GameObject crate = Battle.Manager.bonusHandler.CreateRandomWeaponPickup(0f, 0f);
            // After 18 seconds untaken the crate is switched off.
            Battle.Run("wait 18");
            Assert.False(crate.activeSelf);

            // The next drop hands back the very same object, and a second later its alpha is back
            // at 1.
            Assert.Same(crate, Battle.Manager.bonusHandler.CreateRandomWeaponPickup(0f, 0f));
            Battle.Run("wait 1");

            Assert.Equal(1f, crate.GetComponent<SpriteRenderer>().color.a);
        }

        [Fact]
        public void AlliesFireWithTheShipAndThePriestsHitsChargeItsHeal()
        {
            Battle.Start(tutorial: true, allies: AllyDescriptor.AType.ALLIGATOR_PRIEST);
            // The barricade prefab comes from the first level's manager. It serves as a target the
            // allies can keep hitting.
            GameObject barricade = Battle.Manager.gameLevels[0].GetComponent<SpaceLevel1Manager>().barricadePrefab;
            Damageable ship = Battle.Ship.GetComponent<Damageable>();
            ship.TakeDamage(3f);

            // With a null target Steer aims at the ship's own position, so the distance is 0.
            // Because fire is set there is no early stop: the ship holds still and fires for 60
            // frames.
            Battle.Steer(() => null, 1f, fire: true);
            Assert.Contains(Battle.Bullets(), b => b.p_allyType == UBlockhead.BulletAllyType.AlligatorPriest && b.p_playerNum == 0);
            // Whenever no barricade stands, a new one is placed in the middle. The loop ends once
            // a heal lifts hp above maxhp − 3, or after 20 seconds.
            Battle.Steer(() => null, 20f, fire: true, until: () =>
            {
                if (Battle.Find("Barricade").Length == 0) Battle.Enemy(barricade, 0f, 0f, angle: 0f);
                return ship.getHp() > ship.maxhp - 3f;
            });

            // The ship goes from maxhp − 3 to maxhp − 2.5, so one orb heals 0.5.
            Assert.Equal(ship.maxhp - 2.5f, ship.getHp());       // the orb's heal
            Assert.InRange(Battle.Session.bulletProgresses[0].priestBulletProgress, 0, 5);
        }

        /// <summary>Hits counted up to each ally's limit, as its bullets count them; allies past the demo's two
        /// are the test's own choice.</summary>
        [Theory]
        [InlineData(AllyDescriptor.AType.GENTLEMAN_SNAKE)]
        [InlineData(AllyDescriptor.AType.HUMAN_VETERAN)]
        [InlineData(AllyDescriptor.AType.OXELG_SAMURAI)]
        [InlineData(AllyDescriptor.AType.OWL_BRUTE)]
        [InlineData(AllyDescriptor.AType.UNKILLABLE_GIRL)]
        public void AllySpecialFiresAtItsHitLimit(AllyDescriptor.AType type)
        {
            // Allies past the first two are set up the same way Start sets up any ally. Three
            // points of damage leave room for the owl's heal.
            Battle.Start(tutorial: true, allies: type);
            Damageable ship = Battle.Ship.GetComponent<Damageable>();
            ship.TakeDamage(3f);
            Battle.Run("wait 0.1");
            BulletProgressHolder progress = Battle.Session.bulletProgresses[0];
            // Bullets are counted before the hits, so the salvo is measured as a difference.
            int bullets = Battle.Bullets().Length;

            switch (type)
            {
                // Each counter is driven straight to its limit through its Add method, with no
                // bullet needing to land.
                case AllyDescriptor.AType.GENTLEMAN_SNAKE: Hit(progress.AddSnakeHit, BulletProgressHolder.SNAKE_HIT_LIMIT); break;
                case AllyDescriptor.AType.HUMAN_VETERAN: Hit(progress.AddVeteranHit, BulletProgressHolder.VETERAN_HIT_LIMIT); break;
                case AllyDescriptor.AType.OXELG_SAMURAI: Hit(progress.AddXelgHit, BulletProgressHolder.XELG_HIT_LIMIT); break;
                case AllyDescriptor.AType.OWL_BRUTE: Hit(progress.AddOwlHit, BulletProgressHolder.OWL_HIT_LIMIT); break;
                case AllyDescriptor.AType.UNKILLABLE_GIRL: Hit(progress.AddGirlHit, BulletProgressHolder.GIRL_HIT_LIMIT); break;
            }
            Battle.Run("wait 0.1");
            // The cast from AType to BulletAllyType goes by number, so the two enums must line up
            // for each ally tested.
            int salvo = Battle.Bullets().Count(b => b.p_allyType == (UBlockhead.BulletAllyType)type) - bullets;
            Battle.Run("wait 1.1");                               // the heals' orbs fly

            switch (type)
            {
                case AllyDescriptor.AType.GENTLEMAN_SNAKE:
                    Assert.Single(Battle.Find("SnakeSpecial"));
                    // While its special is out, the snake's burst gun cannot shoot.
                    Assert.False(Battle.Manager.allies[0][1].GetComponent<FollowerSnake>().burstGun.canShoot);
                    break;
                case AllyDescriptor.AType.HUMAN_VETERAN:
                case AllyDescriptor.AType.OXELG_SAMURAI: Assert.Equal(7, salvo); break;
                // The ship goes from maxhp − 3 to maxhp − 2.97, so the owl heals 0.03. The
                // comparison is to 4 decimal places.
                case AllyDescriptor.AType.OWL_BRUTE: Assert.Equal(ship.maxhp - 3f + 0.03f, ship.getHp(), 4); break;
                case AllyDescriptor.AType.UNKILLABLE_GIRL: Assert.True(ship.hasBuff(BuffDebuff.TYPE.SHIELDED)); break;
            }
        }

        /// <summary>
        /// Calls the hit action exactly times times. A limit of 0 or less calls nothing.
        /// </summary>
        static void Hit(System.Action hit, int times)
        {
            for (int i = 0; i < times; i++) hit();
        }

        [Fact]
        public void KillsScoreWithTheComboAndDropCoinsThatTheShipCollects()
        {
            Battle.Start(tutorial: true);
            // The transport stands still in the middle, where Hunt keeps level with it and fires
            // until it is dead.
            Damageable transport = Battle.Enemy(Battle.Manager.transportPrefab, 0f, 0f);
            Battle.Hunt(5f, () => transport.isDead);
            Assert.Equal(75ul, Battle.Session.currentScore);        // 50 points, x1.5 in normal mode
            GameObject coin = Battle.Find("Coin").Single();        // a transport always drops one
            Battle.Run("wait 1");                                   // grown to its size

            Battle.FlyTo(coin.transform.position.x, coin.transform.position.y);
            Assert.False(coin.activeSelf);
            // The coin adds another 75, so the score goes from 75 to 150.
            Assert.Equal(75ul + 75ul, Battle.Session.currentScore);
            Assert.Equal(2ul, Battle.Session.comboMeter);           // the combo grew on the way
            Battle.Run("wait 1");
            // The screen shows the same 150 as the session, 75 + 75.
            Assert.Contains("text: Score: 150", Battle.Screen());
        }

        /// <summary>Medals drop only past the demo's second level: the test moves the run there itself.</summary>
        [Fact]
        public void PastTheSecondLevelKillsMayDropAMedalThatBringsAShipCloser()
        {
            Battle.Start();
            Battle.Run("wait 1");
            Battle.Run("press Attack");
            // levelNum counts from 0, so 2 is the third level. It is set after the intro skip.
            Battle.Session.levelNum = 2;
            // Each spawned coin may bring a medal. The loop stops at the first medal, and Single
            // fails if none came in 200 tries or more than one did.
            for (int i = 0; i < 200 && Battle.Find("Medal").Length == 0; i++) Battle.Manager.SpawnCoin(new Vector3(0f, 0f), 10);
            GameObject medal = Battle.Find("Medal").Single();
            Battle.Run("wait 1");

            Battle.FlyTo(0f, 0f);

            Assert.False(medal.activeSelf);
            // The medal counts one part towards the ship at index 3.
            Assert.Equal(Session.MAX_PARTS_TO_UNLOCK_SHIP[3] - 1, Battle.Session.partsToUnlockShip[3]);
        }

        [Fact]
        public void TheFirstMedalScoresToo()
        {
            Battle.Start(tutorial: true);
            // The medal is made straight from the pool and set up, without killing anything.
            GameObject medal = IxnenexPoolManager.Create(Battle.Manager.medalPrefab, new Vector3(0f, 0f), Quaternion.identity);
            medal.GetComponent<MedalPickup>().Init(0);                // the medal the third level drops
            Battle.Run("wait 1");

            Battle.FlyTo(0f, 0f);

            Assert.False(medal.activeSelf);
            Assert.Equal(225ul, Battle.Session.currentScore);        // 150 points, x1.5 in normal mode
        }

        [Fact]
        public void AllyShotDownSaysItsLastLineAndIsGoneForTheRun()
        {
            Battle.Start(tutorial: true, allies: AllyDescriptor.AType.ALLIGATOR_PRIEST);
            Battle.WaitOutDialogs();
            Damageable priest = Battle.Manager.allies[0][1];

            // Damage equal to maxhp brings the priest down in one hit.
            priest.TakeDamage(priest.maxhp);
            Battle.Run("wait 0.1");
            // Either of the two last lines passes.
            Assert.Contains(Battle.Screen().Split('\n'), line => line == "text: I am hit..." || line == "text: Farewell...");
            Battle.Run("wait 4");

            Assert.False(priest.gameObject.activeSelf);
            Assert.DoesNotContain(priest, Battle.Manager.allies[0]);
            Assert.Empty(Battle.Session.players[0].currentAllies);
            Assert.Equal(new[] { AllyDescriptor.AType.ALLIGATOR_PRIEST }, Battle.Session.players[0].deadAllies);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ShipShotDownEndsTheRunInTheDefeatMenuForARetryOrTheTitle(bool retry)
        {
            Battle.Start();
            Battle.Run("wait 1");
            Battle.Run("press Attack");
            Battle.WaitOutDialogs();
            // A known score is set so the defeat menu and the leaderboard can be checked for
            // exactly 1234.
            Battle.Session.currentScore = 1234;
            Damageable ship = Battle.Ship.GetComponent<Damageable>();

            ship.TakeDamage(ship.maxhp);
            Battle.Run("wait 0.1");
            Assert.Contains("text: Systems failing...", Battle.Screen());
            Battle.Run("wait 4");

            // The game stands still while the defeat menu is up.
            Assert.Equal(0f, Time.timeScale);
            string screen = Battle.Screen();
            Assert.Contains("text: Score: 1234", screen);
            Assert.Contains("item Retry (selected)", screen);
            Assert.Contains(Battle.Session.leaderboard.records, r => r.score == 1234);
            Assert.False(Battle.Session.gameInProgress);

            // One step down moves the choice from Retry to the next item.
            if (!retry) Battle.Run("axis \"Move Vertical\" -1 0.1");
            Battle.Run("press Attack");
            Battle.Run("wait 0.1");
            if (retry)
            {
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(0ul, Battle.Session.currentScore);
                // The ship is looked up again after the retry rather than reusing the old
                // reference.
                Assert.Equal(ship.maxhp, Battle.Ship.GetComponent<Damageable>().getHp());
            }
            else Assert.Equal("TitleScreen", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void PauseStopsTheGameResumesOnPauseAndQuitsToTheTitleOnYes()
        {
            Battle.Start(tutorial: true);
            Battle.Run("press Pause");
            // While paused, Time.time does not move over half a second of waiting.
            float paused = Time.time;
            Battle.Run("wait 0.5");
            string screen = Battle.Screen();
            Assert.Equal(paused, Time.time);
            Assert.Contains("text: PAUSE", screen);
            Assert.Contains("item Resume (selected)", screen);

            Battle.Run("press Pause");
            Battle.Run("wait 0.1");
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("text: PAUSE", Battle.Screen());

            Battle.Run("press Pause");
            Battle.Run("wait 0.1");
            Battle.Run("axis \"Move Vertical\" 1 0.1");              // up to Quit, the last
            Battle.Run("press Attack");
            Battle.Run("wait 0.1");
            Assert.Contains("text: Quit to the main menu?", Battle.Screen());
            Battle.Run("press Attack");                               // "No" comes first
            Battle.Run("wait 0.1");
            Assert.DoesNotContain("text: Quit to the main menu?", Battle.Screen());
            // Refusing the quit leaves the pause menu open and the game still stopped.
            Assert.Equal(0f, Time.timeScale);

            Battle.Run("press Attack");                               // Quit again
            Battle.Run("wait 0.1");
            // One step down moves from No to Yes.
            Battle.Run("axis \"Move Vertical\" -1 0.1");
            Battle.Run("press Attack");                               // "Yes"
            Battle.Run("wait 0.1");

            Assert.Equal("TitleScreen", SceneManager.GetActiveScene().name);
            // Quitting to the title leaves a save file at the session's path.
            Assert.True(System.IO.File.Exists(Session.GetFileSavePath()));
        }

        [Fact]
        public void SettingsFromThePauseMenuAreSavedOnCloseAndThePauseMenuComesBack()
        {
            Battle.Start(tutorial: true);
            Battle.Run("press Pause");
            Battle.Run("wait 0.1");
            // One step down from Resume reaches Settings.
            Battle.Run("axis \"Move Vertical\" -1 0.1");
            Battle.Run("press Attack");                               // Settings
            Battle.Run("wait 0.1");
            string screen = Battle.Screen();
            Assert.DoesNotContain("text: PAUSE", screen);
            Assert.Contains("item Sound (selected)", screen);

            foreach (string step in new[] { "press Attack", "axis \"Move Vertical\" -1 0.25", "axis \"Move Vertical\" -1 0.25", "press Attack", "press Special", "axis \"Move Vertical\" 1 0.1", "press Attack" })
            {
                Battle.Run(step);                                     // Sound, down to Music, off, back, up to Close
                Battle.Run("wait 0.1");
            }
            screen = Battle.Screen();
            Assert.Contains("text: PAUSE", screen);
            Assert.Contains("item Settings (selected)", screen);
            // One step up from Settings reaches Resume.
            Battle.Run("axis \"Move Vertical\" 1 0.1");
            Battle.Run("press Attack");                               // Resume
            Battle.Run("wait 0.1");
            Assert.Equal(1f, Time.timeScale);

            // A restart that is not fresh reads back what closing the settings saved, so music
            // stays off.
            Program.Restart(fresh: false);
            Assert.False(Session.getInstance().settings.musicOn);
        }
    }
}
