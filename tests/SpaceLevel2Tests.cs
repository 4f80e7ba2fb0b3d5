/*
 * Plays the second level through the Battle helpers and the host's typed commands, driving its
 * waves, dialogs, laser rays, meteor fields, hunter boss and end-of-level switch. Most tests call
 * Battle.Start with a prepare callback that sets levelNum to 1, which opens the run on the second
 * level. To skip ahead, the tests write wavesLeft directly and then let Battle.Hunt advance the
 * game until a condition holds or its time limit runs out. The level's state is read from the
 * active manager and from Battle.Screen's text dump. Some tests restart the program with fresh:
 * false to check what the level's end saved.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The second level, its boss, the thank-you scene past the demo's levels and a run continued after a
    /// new start of the program, played through the host's builders and typed commands.</summary>
    public class SpaceLevel2Tests
    {
        /// <summary>
        /// Fails if the active level has any other type, and otherwise returns it typed as the
        /// second level.
        /// </summary>
        static SpaceLevel2Manager Level => Assert.IsType<SpaceLevel2Manager>(Battle.Manager.activeLevel);

        /// <summary>A run saved on the second level, started as Continue starts it, with its opening talk played out.</summary>
        static SpaceLevel2Manager StartOnTheSecondLevel(int seed = 1)
        {
            // Setting levelNum before the battle starts makes it open on the second level, as a
            // saved run would.
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY, seed: seed, prepare: s => s.levelNum = 1);
            // One second gives the level time to open its dialog before WaitOutDialogs plays it
            // out.
            Battle.Run("wait 1");
            Battle.WaitOutDialogs();
            return Level;
        }

        /// <summary>The waves flown: the next one brings the hunter, whose spawn the test waits for.</summary>
        static HunterBoss CallTheHunter(SpaceLevel2Manager level)
        {
            // With one wave left, the next wave ends the count and brings the boss; Hunt waits up
            // to 60 s for the spawned reference.
            level.wavesLeft = 1;
            Battle.Hunt(60f, () => level.spawnedBossReference != null);
            return level.spawnedBossReference.GetComponent<HunterBoss>();
        }

        [Fact]
        public void TheFirstLevelsEndLoadsTheSecondWhichRunsItsWavesRescuesTheSnakeAndWarnsOfTheHunter()
        {
            Program.Restart(fresh: true);
            // With the tutorial off, the last press of Attack goes straight into the battle.
            Session.getInstance().settings.playTutorial = false;
            Host.Launcher.Start();
            // Seeding Unity's random generator makes the waves repeat from one run to the next.
            UnityEngine.Random.InitState(1);
            foreach (string step in new[] { "press Attack", "wait 0.2", "press Attack", "wait 0.2", "press Attack", "wait 0.5", "press Attack" })
                Battle.Run(step);                                  // one player, easy, the first ship; the intro skipped
            GenericLevelManager first = Battle.Manager.activeLevel;
            Assert.IsType<SpaceLevel1Manager>(first);
            Battle.WaitOutDialogs();
            // Same shortcut as CallTheHunter, used here on the first level to bring its boss.
            first.wavesLeft = 1;
            Battle.Hunt(60f, () => first.spawnedBossReference != null);
            Damageable tortoise = first.spawnedBossReference.GetComponent<Damageable>();
            tortoise.TakeDamage(tortoise.maxhp);                   // the first boss shot down at once
            Battle.Run("wait 3");
            Battle.FlyTo(-160f, -75f);                             // the first award
            // Pressing Pickup at the award's position takes it, which ends the first level.
            Battle.Run("press Pickup");
            // 2.5 s leaves time for the switch to the second level.
            Battle.Run("wait 2.5");

            // levelNum 1 is the second level, as in the prepare callbacks above.
            Assert.Equal(1, Battle.Session.levelNum);
            SpaceLevel2Manager level = Level;
            Assert.Contains("text: Objective: keep going.", Battle.Screen());
            Battle.WaitOutDialogs();
            // Worked example: with levelWaveAmount 10, wavesLeft becomes 10 / 2 + 1 = 6; integer
            // division rounds down for odd counts, so 9 also gives 5.
            level.wavesLeft = level.levelWaveAmount / 2 + 1;       // the first waves flown: the next one is the middle
            Battle.Hunt(60f, () => Battle.Find("Transport").Length > 0);
            Assert.Contains("text: Fire everything!", Battle.Screen());
            // Hunt runs until the rescue pickup appears, which only happens after the transport is
            // gone.
            Battle.Hunt(60f, () => Battle.Find("Rescue_snake").Length > 0, "Transport");
            // Taking the rescue unlocks the snake, and its thanks then plays as a dialog.
            Battle.TakeRescue();
            Assert.True(Battle.Session.isAllyUnlocked(AllyDescriptor.AType.GENTLEMAN_SNAKE));
            Battle.Hunt(30f, () => Battle.Manager.showingDialogs);
            Assert.Contains("text: Much obliged for the rescue.", Battle.Screen());

            Battle.WaitOutDialogs();
            level.wavesLeft = 1;                                   // the last waves flown
            // Setting wavesLeft to 1 again brings the boss; the warning texts and the cover boxes
            // must appear together with the spawn.
            Battle.Hunt(60f, () => level.bossSpawned);
            string screen = Battle.Screen();
            Assert.Contains("text: WARNING", screen);
            Assert.Contains("text: Warning: boss approaching!", screen);
            Assert.All(level.coverBoxes, box => Assert.True(box.activeSelf));
        }

        [Fact]
        public void TheLevelsRaysAimAtTheShipAndBurnItWhereTheAimEnded()
        {
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY, prepare: s => s.levelNum = 1);
            SpaceLevel2Manager level = Level;
            level.enabled = false;                                 // no waves: the rays alone, as in the second half
            Damageable ship = Battle.Ship.GetComponent<Damageable>();
            // FireLasers runs as a coroutine on the level with the second half's aim and firing
            // times, so the test can observe it frame by frame.
            level.StartCoroutine(level.FireLasers(level.rayAimSecondHalf, level.rayFiringTimeSecondHalf, true));

            Battle.Run("wait 2.3");
            // At 2.3 s the aiming rays should sit between y -2 and 2, which is where the test
            // expects the unmoved ship.
            Assert.All(level.aimingLaserRays, ray => Assert.InRange(ray.transform.position.y, -2f, 2f));
            // The hp is read after aiming, so the difference below counts only the firing.
            float hp = ship.getHp();
            Battle.Run("wait 2.7");

            Assert.All(level.possibleLaserRays, ray => Assert.InRange(ray.transform.position.y, -2f, 2f));
            // Worked example: 2 rays × 1 hp/s × 2 s = 4 hp; the ±0.5 margin allows for frame
            // timing.
            Assert.InRange(hp - ship.getHp(), 3.5f, 4.5f);         // both rays, 1 hp a second each, for 2 seconds
            // By 5 s, every ray of both kinds has been turned off.
            Assert.All(level.possibleLaserRays.Concat(level.aimingLaserRays), ray => Assert.False(ray.gameObject.activeSelf));
        }

        [Fact]
        public void RayTurnedOnWhileItFadesOutStaysOn()
        {
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY, prepare: s => s.levelNum = 1);
            Level.enabled = false;
            LaserRay ray = Level.aimingLaserRays[0];
            ray.TurnOn();
            Battle.Run("wait 0.5");

            // TurnOff(false) starts a fade; calling TurnOn 0.1 s into that fade must cancel it, so
            // the ray is still on and active 0.5 s later.
            ray.TurnOff(false);
            Battle.Run("wait 0.1");
            ray.TurnOn();
            Battle.Run("wait 0.5");

            Assert.True(ray.turnedOn && ray.gameObject.activeSelf);
        }

        [Fact]
        public void TheLevelSendsTwoMeteorFieldsAtMostThenTheirWaveBringsTheExplosiveShipsInLanes()
        {
            SpaceLevel2Manager level = StartOnTheSecondLevel(seed: 2);
            level.wavesLeft = 40;                                  // waves enough for a third meteor roll
            int fields = 0, meteors = 0;

            Battle.Hunt(120f, () =>
            {
                // Both meteor kinds are counted together on every Hunt check.
                int now = Battle.Find("RedMeteor").Length + Battle.Find("BlueMeteor").Length;
                // A rise of more than 5 meteors since the last check is counted as a new field
                // arriving.
                if (now > meteors + 5) fields++;
                meteors = now;
                // Hunt stops once any explosive ship is beyond x 300.
                return Battle.Find("ExplosiveShip").Any(ship => ship.transform.position.x > 300f);
            }, "Rhino");

            // Exactly two fields arrive, even though there are waves enough for a third.
            Assert.Equal(2, fields);
            // The wave that stops the hunt brings three explosive ships at once.
            Assert.Equal(3, Battle.Find("ExplosiveShip").Count(ship => ship.transform.position.x > 300f));
        }

        [Fact]
        public void TheHuntersRayStopsAtCoverAndItsDeathSetsTheAchievementHidesTheCoverAndLeavesTheAwards()
        {
            SpaceLevel2Manager level = StartOnTheSecondLevel();
            HunterBoss hunter = CallTheHunter(level);
            Battle.FlyTo(-200f, 0f);                               // behind the middle box
            Battle.Run("wait 4");
            Assert.Contains("text: The hunter is here.", Battle.Screen());
            // Advances one frame at a time, for at most 300 frames, until the hunter's first ray
            // turns on.
            for (int i = 0; i < 300 && !hunter.possibleLaserRays[0].turnedOn; i++) Battle.Frames(1);
            Battle.Run("wait 1.5");                                // turned to face the ship
            // The ray must end near x -100, short of the ship at x -200, so the box stops it.
            Assert.InRange(hunter.possibleLaserRays[0].laserEnd.transform.position.x, -110f, -90f);

            // Printed captures all output while Hunt runs, so the achievement line can be checked
            // afterward.
            string printed = Battle.Printed(() => Battle.Hunt(120f, () => Battle.Find("Award").Length > 0, "Hunter"));

            Assert.Contains("Steam: achievement achievement_boss_2_dead set", printed);
            // A destroyed Unity object compares equal to null through Unity's overloaded ==.
            Assert.True(hunter == null);
            Assert.Equal(6, Battle.Find("Award").Length);
            // The hunter's death hides every cover box again.
            Assert.All(level.coverBoxes, box => Assert.False(box.activeSelf));
        }

        [Fact]
        public void TheLevelsEndSavesTheRunAndShowsTheThankYouSceneAsTheNextLevelIsPastTheDemo()
        {
            SpaceLevel2Manager level = StartOnTheSecondLevel();
            Damageable hunter = CallTheHunter(level).GetComponent<Damageable>();
            // Damage equal to maxhp kills the hunter at once.
            hunter.TakeDamage(hunter.maxhp);
            Battle.Run("wait 3");
            Battle.FlyTo(-160f, -75f);
            Battle.Run("press Pickup");
            // Single fails unless exactly one perk was taken; that perk is kept for the check
            // after the restart.
            PickupDescriptor.PICKUP_TYPE perk = Battle.Session.players[0].selectedPickups.Single();
            Battle.Run("wait 2.5");

            string screen = Battle.Screen();
            Assert.Contains("scene: ThankYouForPlayingDemoScene", screen);
            Assert.Contains("text: Thank you for playing the demo of Rebel Story!", screen);
            Assert.Contains("item BackToTitle (selected)", screen);
            Assert.False(Battle.Session.gameInProgress);
            // Restarting with fresh: false reads back only what was saved to disk.
            Program.Restart(fresh: false);
            // The saved levelNum is 2, one past the level just finished.
            Assert.Equal(2, Battle.Session.levelNum);
            Assert.True(Battle.Session.gameInProgress);           // saved before the run was closed
            Assert.Equal(new[] { perk }, Battle.Session.players[0].selectedPickups);
        }

        [Theory]
        [InlineData(0, "scene: TitleScreen")]
        [InlineData(1, "Opening https://store.steampowered.com/app/533050/Lazy_Galaxy_Rebel_Story")]
        [InlineData(2, null)]
        public void TheThankYouScreenGoesBackToTheTitleOpensTheStorePageOrQuitsSaving(int button, string shown)
        {
            Program.Restart(fresh: true);
            Host.Launcher.Start();
            // The scene is loaded by name, and one frame is run so that it builds its buttons.
            SceneManager.LoadScene(Host.ThankYouScene.Name);
            PlayerLoop.RunFrame();
            // Each down step moves the selection one button: 0 returns to the title, 1 opens the
            // store page and 2 quits.
            for (int i = 0; i < button; i++) Battle.Run("axis \"Move Vertical\" -1 0.25");
            bool running = true;

            // Commands.Run returns false once the program has ended, as it does after Exit on the
            // title screen.
            string printed = Battle.Printed(() => running = Host.Commands.Run("press Attack", TextWriter.Null));

            if (shown != null) Assert.Contains(shown, printed + Battle.Screen());
            // Only the third button ends the program.
            Assert.Equal(button < 2, running);
            // The save file must exist only in the quit case.
            Assert.Equal(button == 2, File.Exists(Session.GetFileSavePath()));
        }

        [Theory]
        [InlineData(1, false, "scene: BattleScene", typeof(SpaceLevel2Manager))]
        [InlineData(2, false, "scene: ThankYouForPlayingDemoScene", null)]
        [InlineData(1, true, "scene: BattleScene", typeof(TutorialLevelmanager))]
        public void ContinueAfterANewStartTakesTheSavedRunWhereTheCodeSendsIt(int levelNum, bool tutorial, string scene, Type level)
        {
            Program.Restart(fresh: true);
            Session saved = Session.getInstance();
            saved.PrepareForGame(1, 0, false, false);
            saved.players[0].SelectShip(ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE);
            // The snake is unlocked before SelectAlly puts it in the first slot.
            saved.allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
            saved.players[0].SelectAlly(0, AllyDescriptor.AType.GENTLEMAN_SNAKE);
            (saved.levelNum, saved.gameInProgress, saved.settings.playTutorial) = (levelNum, true, tutorial);
            // Saving before the restart lets the new start find the run and preselect Continue.
            saved.Save();
            Program.Restart(fresh: false);
            Host.Launcher.Start();
            Assert.Contains("item Continue (selected)", Battle.Screen());

            string printed = Battle.Printed(() =>
            {
                Battle.Run("press Attack");
                // The tutorial case waits 8 s, as long as the intro takes in the title-screen
                // tests: 1 s, then 7 s more.
                Battle.Run(tutorial ? "wait 8" : "wait 1");
            });

            Assert.Contains(scene, Battle.Screen());
            Assert.DoesNotContain("Exception", printed);           // the ships and the snake, gone with the switch
            // The thank-you scene has no battle level to check.
            if (level == null) return;
            Assert.IsType(level, Battle.Manager.activeLevel);
            Assert.Equal(ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE, Battle.Session.players[0].selectedShip);
            // The first ally slot must hold an object that has a FollowerSnake component.
            Assert.Contains(Battle.Manager.allies[0], ally => ally.GetComponent<FollowerSnake>() != null);
        }
    }
}
