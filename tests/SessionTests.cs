/*
 * Checks that Session writes a run and its settings to disk and reads them back, that an
 * unreadable save is set aside, that starting a new game clears a run, and how ally damage perks
 * are computed. Each test begins with Program.Restart(fresh: true) and takes the session from
 * Session.getInstance(). A later Restart(fresh: false) builds a new instance from what Save wrote,
 * so comparing the old and new instances checks the round trip. The tests share static singletons,
 * so they depend on the assembly-wide setting that runs tests one at a time.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class SessionTests
    {
        [Fact]
        public void RunSettingsAndUnlocksAreSavedAndReadBack()
        {
            Program.Restart(fresh: true);
            Session session = Session.getInstance();
            // Two players are prepared so that players[1] exists for the ally choice two lines
            // below.
            session.PrepareForGame(2, 0, false, false);
            session.players[0].SelectShip(ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE);
            session.players[1].SelectAlly(0, AllyDescriptor.AType.GENTLEMAN_SNAKE);
            session.gameInProgress = true;
            session.levelNum = 1;
            session.currentScore = 1234;
            session.settings.musicVolume = 0.5f;
            session.settings.playTutorial = false;
            session.allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE] = AllyDescriptor.AllyUnlockStatus.KNOW_MORE;
            // Save must run before the restart, because the fresh:false restart reads only what is
            // on disk.
            session.Save();

            Program.Restart(fresh: false);
            Session loaded = Session.getInstance();

            // NotSame proves that the values asserted below came from the file and not from the
            // old object.
            Assert.NotSame(session, loaded);
            Assert.True(loaded.gameInProgress);
            Assert.Equal(2, loaded.currentPlayerAmount);
            Assert.Equal(1, loaded.levelNum);
            Assert.Equal(1234ul, loaded.currentScore);
            Assert.Equal(ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE, loaded.players[0].selectedShip);
            // SelectAlly(0, ...) fills slot 0, so the loaded list must hold exactly that one ally.
            Assert.Equal(new[] { AllyDescriptor.AType.GENTLEMAN_SNAKE }, loaded.players[1].currentAllies);
            Assert.Equal(0.5f, loaded.settings.musicVolume);
            Assert.False(loaded.settings.playTutorial);
            Assert.Equal(session.allyUnlockStatus, loaded.allyUnlockStatus);
        }

        [Fact]
        public void DamagedSaveIsKeptAsBackupAndTheSessionStartsFresh()
        {
            Program.Restart(fresh: true);
            // A five-byte file replaces the save, so the next load cannot read it.
            File.WriteAllBytes(Session.GetFileSavePath(), new byte[] { 4, 0, 0, 0, 9 });

            Program.Restart(fresh: false);
            Session session = Session.getInstance();

            // The unreadable file must be kept beside the save path, with "1.bak" appended to the
            // name.
            Assert.True(File.Exists(Session.GetFileSavePath() + "1.bak"));
            // Each entry in /proc/self/fd links to a file the process holds open, and the save's
            // full path must not be one of their targets.
            Assert.DoesNotContain(System.IO.Path.GetFullPath(Session.GetFileSavePath()),       // the reader let the file go
                Directory.GetFiles("/proc/self/fd").Select(fd => new FileInfo(fd).LinkTarget));
            // A failed load leaves defaults: no run in progress and the priest still locked.
            Assert.False(session.gameInProgress);
            Assert.Equal(AllyDescriptor.AllyUnlockStatus.LOCKED, session.allyUnlockStatus[(int)AllyDescriptor.AType.ALLIGATOR_PRIEST]);
        }

        [Fact]
        public void NewGameFromTheTitleStartsAnEmptyRunOnTheFirstLevel()
        {
            Program.Restart(fresh: true);
            Session session = Session.getInstance();
            session.PrepareForGame(1, 0, false, false);
            session.players[0].SelectAlly(0, AllyDescriptor.AType.ALLIGATOR_PRIEST);
            session.AddPickUp(0, PickupDescriptor.PICKUP_TYPE.PLUS_HP);
            session.levelNum = 1;
            session.currentScore = 500;

            // A second PrepareForGame call acts like a new game from the title: the ally, pickup,
            // level and score set above must be cleared, and the player count changes to 2.
            session.PrepareForGame(2, 0, false, false);

            Assert.Equal(2, session.currentPlayerAmount);
            Assert.Equal(0, session.levelNum);
            Assert.Equal(0ul, session.currentScore);
            Assert.Empty(session.players[0].currentAllies);
            Assert.Empty(session.players[0].selectedPickups);
        }

        [Fact]
        public void EachAllyDamagePerkRaisesItsOwnAllyOnly()
        {
            Program.Restart(fresh: true);
            Session session = Session.getInstance();
            session.PrepareForGame(1, 0, false, false);
            session.difficultyMode = Session.DIFFICULTY_MODE.NORMAL;

            session.AddPickUp(0, PickupDescriptor.PICKUP_TYPE.PLUS_SNAKE_DAMAGE);
            // On NORMAL the snake perk gives 1.25 to the snake and leaves the priest at 1.
            Assert.Equal(1.25f, session.getDamageModifiers(0, AllyDescriptor.AType.GENTLEMAN_SNAKE));
            Assert.Equal(1f, session.getDamageModifiers(0, AllyDescriptor.AType.ALLIGATOR_PRIEST));

            // Clearing the list removes the snake perk, so the priest perk is measured on its own.
            session.players[0].selectedPickups.Clear();
            session.AddPickUp(0, PickupDescriptor.PICKUP_TYPE.PLUS_PRIEST_DAMAGE);
            Assert.Equal(1f, session.getDamageModifiers(0, AllyDescriptor.AType.GENTLEMAN_SNAKE));
            Assert.Equal(1.5f, session.getDamageModifiers(0, AllyDescriptor.AType.ALLIGATOR_PRIEST));

            session.difficultyMode = Session.DIFFICULTY_MODE.EASY;
            // The same priest perk gives 2 on EASY instead of 1.5 on NORMAL, so the difficulty
            // adds to the perk's modifier.
            Assert.Equal(2f, session.getDamageModifiers(0, AllyDescriptor.AType.ALLIGATOR_PRIEST));
        }
    }
}
