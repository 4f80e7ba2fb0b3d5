/*
 * Drives the title screen's menus with the host's typed commands and checks the text dump of the
 * screen. Start restarts the program and lets a prepare callback edit the new session before the
 * launcher builds the title screen, so the menus show the prepared save. Play expands short step
 * names through Keys, repeats steps written as "name*n", waits after each press, and returns the
 * screen's text. Assertions read lines such as "item X (selected)" or "text: ...". Tests that
 * check saving restart with fresh: false and read the loaded settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using AType = AllyDescriptor.AType;
using SHIP = ShipDescriptor.SHIP_TYPE;

namespace Game.Tests
{
    /// <summary>The title screen's jobs, played through the host's builder with typed commands.</summary>
    public class TitleScreenTests
    {
        /// <summary>
        /// Short step names for Play; a name not in the table is passed through unchanged, so steps
        /// such as "wait 1" work as written.
        /// </summary>
        static readonly Dictionary<string, string> Keys = new Dictionary<string, string>
        {
            ["attack"] = "press Attack", ["back"] = "press Special",
            ["up"] = "axis \"Move Vertical\" 1 0.25", ["down"] = "axis \"Move Vertical\" -1 0.25",
            ["left"] = "axis \"Move Horizontal\" -1 0.2", ["right"] = "axis \"Move Horizontal\" 1 0.2",
        };

        /// <summary>A new start of the program on the title screen; prepare sets up the save first.</summary>
        static Session Start(Action<Session> prepare = null, bool fresh = true)
        {
            Program.Restart(fresh);
            Session session = Session.getInstance();
            // The callback runs after the session exists but before the launcher reads it to build
            // the menus.
            prepare?.Invoke(session);
            Host.Launcher.Start();
            return session;
        }

        /// <summary>Runs the steps ('down*3; attack; wait 1'), each press followed by 0.2 s, then returns what screen prints.</summary>
        static string Play(string script)
        {
            // Example: "down*3; attack; wait 1" splits into three steps; entries are trimmed and
            // empty ones dropped.
            foreach (string step in script.Split(';', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = step.Split('*');
                // For "down*3", parts is ["down", "3"], so the command runs three times; int.Parse
                // throws if the count is not a number.
                for (int i = 0; i < (parts.Length > 1 ? int.Parse(parts[1]) : 1); i++)
                {
                    string command = Keys.GetValueOrDefault(parts[0], parts[0]);
                    Host.Commands.Run(command, TextWriter.Null);
                    // Only press commands get the extra 0.2 s; axis and wait steps run without it.
                    if (command.StartsWith("press")) Host.Commands.Run("wait 0.2", TextWriter.Null);
                }
            }
            var screen = new StringWriter();
            // The "screen" command writes the current screen as text into the writer.
            Host.Commands.Run("screen", screen);
            return screen.ToString();
        }

        static void RunInProgress(Session session)
        {
            // One player with the second ship and the run flag set is what Continue needs in order
            // to be enabled.
            session.PrepareForGame(1, 0, false, false);
            session.players[0].SelectShip(SHIP.BASIC_ALTERNATIVE);
            session.gameInProgress = true;
        }

        static void TwoAlliesRescued(Session session)
        {
            // Unlock status is indexed by the ally type's number, the same as in the session
            // tests.
            session.allyUnlockStatus[(int)AType.ALLIGATOR_PRIEST] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
            session.allyUnlockStatus[(int)AType.GENTLEMAN_SNAKE] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
        }

        [Fact]
        public void ContinueIsDisabledAndRefusedWithoutARunAndPreselectedWithOne()
        {
            Start();
            string screen = Play("wait 0.1");
            Assert.Contains("item SinglePlayer (selected)", screen);
            Assert.Contains("item Continue (disabled)", screen);

            // From SinglePlayer, up reaches Continue; pressing it without a run gives a refusal
            // text.
            Assert.Contains("text: No run in progress.", Play("up; attack"));

            Start(RunInProgress);
            // With a run in progress, the menu opens on Continue.
            Assert.Contains("item Continue (selected)", Play("wait 0.1"));
        }

        [Fact]
        public void ANewGameOverARunAsksFirstAndNoKeepsTheRun()
        {
            Session session = Start(RunInProgress);

            // Down from Continue reaches SinglePlayer, and pressing it over a run asks the
            // question.
            string screen = Play("down; attack");
            Assert.Contains("text: A run is in progress. Start a new game?", screen);
            // Answering with down then attack keeps the run and returns to the menu.
            Assert.Contains("item SinglePlayer (selected)", Play("down; attack"));
            Assert.True(session.gameInProgress);

            // Up then attack answers yes: the run is ended and the difficulty menu opens.
            screen = Play("attack; up; attack");
            Assert.Contains("item Easy (selected)", screen);
            Assert.False(session.gameInProgress);
            Assert.Equal(1, session.currentPlayerAmount);
        }

        [Fact]
        public void ACoopGameHasEachPlayerChooseAShip()
        {
            Session session = Start();

            // Down from SinglePlayer reaches the coop entry, which sets two players.
            Assert.Contains("item Easy (selected)", Play("down; attack"));
            Assert.Equal(2, session.currentPlayerAmount);
            Assert.Contains("text: Player 1: choose your ship", Play("attack"));
            string screen = Play("attack");
            Assert.Contains("text: Player 2: choose your ship", screen);
            // Player 1's ship is shown disabled for player 2.
            Assert.Contains("item BASIC (selected) (disabled)", screen);
            // Right moves player 2 to the other ship.
            Play("right; attack; wait 0.5");

            Assert.Equal(SHIP.BASIC, session.players[0].selectedShip);
            Assert.Equal(SHIP.BASIC_ALTERNATIVE, session.players[1].selectedShip);
        }

        [Fact]
        public void ADifficultyShowsItsDescriptionAndIsChosenOrLeftWithBack()
        {
            Session session = Start();

            // Moving down to Normal shows its description before anything is chosen.
            string screen = Play("attack; down");
            Assert.Contains("text: Normal mode: score x1.5.", screen);
            Assert.Contains("text: Choose your ship", Play("attack"));
            Assert.Equal(Session.DIFFICULTY_MODE.NORMAL, session.difficultyMode);
            // Back from the ship menu returns to the difficulty menu with Normal still selected.
            Assert.Contains("item Normal (selected)", Play("back"));
        }

        [Fact]
        public void AShipIsChosenWithinTheDemosTwo()
        {
            // A third ship unlocked by medals, which the demo never drops: the test's own doing
            Session session = Start(s => s.partsToUnlockShip[3] = 0);

            // The two presses pass the main menu and the difficulty menu; down moves to the ships
            // past the first two.
            string screen = Play("attack*2; down");
            Assert.Contains("text: Only <color=#FF5555>two ships</color> are available in the demo.", screen);
            Assert.Contains("item SHIP_FOUR (disabled)", screen);
            // Pressing the demo-locked ship shows the note a second time, and no ship is chosen.
            Assert.Equal(2, Regex.Matches(Play("attack"), "two ships").Count);
            Assert.Equal(SHIP.NONE, session.players[0].selectedShip);

            // Up returns to the first two ships, and right picks the second.
            Play("up; right; attack");
            Assert.Equal(SHIP.BASIC_ALTERNATIVE, session.players[0].selectedShip);
            // Choosing the ship also sets its weapon.
            Assert.Equal(WeaponDescriptor.WEAPON_TYPE.PLAYER_HEAVY, session.players[0].selectedWeapon);
        }

        [Fact]
        public void ALockedShipIsRefused()
        {
            Session session = Start();

            // Without medals SHIP_THREE is locked, and pressing it does not add a second demo
            // note.
            string screen = Play("attack*2; down; attack");

            Assert.Contains("item SHIP_THREE (selected) (disabled)", screen);
            Assert.Equal(1, Regex.Matches(screen, "two ships").Count);
            Assert.Contains("text: Choose your ship", screen);
            Assert.Equal(SHIP.NONE, session.players[0].selectedShip);
        }

        [Fact]
        public void TwoAlliesAreChosenAfterTheShip()
        {
            Session session = Start(TwoAlliesRescued);

            // Three presses pass the menu, the difficulty and the ship, which opens the ally
            // choice.
            string screen = Play("attack*3");
            Assert.Contains("text: Choose your first ally", screen);
            Assert.Contains("text: Alligator Priest", screen);
            screen = Play("attack");
            Assert.Contains("text: Choose your second ally", screen);
            // The first ally is shown disabled for the second slot.
            Assert.Contains("item ALLIGATOR_PRIEST (selected) (disabled)", screen);
            Play("right; attack");

            // The allies keep the order in which they were chosen.
            Assert.Equal(new List<AType> { AType.ALLIGATOR_PRIEST, AType.GENTLEMAN_SNAKE }, session.players[0].initiallySelectedAllies);
        }

        [Fact]
        public void AnAllyPastTheDemosTwoIsRefusedWithItsMessage()
        {
            // A third ally rescued, which the demo's levels never offer: the test's own doing
            Session session = Start(s =>
            {
                TwoAlliesRescued(s);
                s.allyUnlockStatus[(int)AType.HUMAN_VETERAN] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
            });

            // Down reaches the third ally, whose entry shows the demo note.
            string screen = Play("attack*3; down");
            Assert.Contains("text: <color=#FF5555>Not available</color> in the demo.", screen);
            screen = Play("attack");

            Assert.Contains("text: Choose your first ally", screen);
            // After the refusal the note shows twice, and no ally is chosen.
            Assert.Equal(2, Regex.Matches(screen, "Not available").Count);
            Assert.Empty(session.players[0].initiallySelectedAllies);
        }

        [Fact]
        public void TheBattleStartsAfterTheTutorialIntroOrDirectly()
        {
            Start();
            // With the tutorial on, the title screen is still showing Loading after 1 s.
            string screen = Play("attack*3; wait 1");
            Assert.Contains("scene: TitleScreen", screen);
            Assert.Contains("text: Loading", screen);
            // The battle scene appears 7 s later, after the intro.
            Assert.Contains("scene: BattleScene", Play("wait 7"));

            Start(s => s.settings.playTutorial = false);
            // Without the tutorial, 0.5 s is enough to reach the battle.
            Assert.Contains("scene: BattleScene", Play("attack*3; wait 0.5"));
        }

        [Fact]
        public void ContinueStartsTheSavedRun()
        {
            Session session = Start(s => { RunInProgress(s); s.settings.playTutorial = false; });

            // One press on the preselected Continue starts the saved run.
            Assert.Contains("scene: BattleScene", Play("attack; wait 0.5"));
            Assert.True(session.gameInProgress);
            Assert.Equal(SHIP.BASIC_ALTERNATIVE, session.players[0].selectedShip);
        }

        [Theory]
        [InlineData("en", "Basic Ship")]
        [InlineData("ru", "Базовый корабль")]
        public void TheLeaderboardShowsTenRowsWithTheShipsTranslatedNameAndBackReturns(string language, string ship)
        {
            Start(s =>
            {
                s.players[0].SelectShip(SHIP.BASIC);
                s.currentScore = 5500;
                // The score is written down with BASIC as the ship, so the ship's translated name
                // appears in that row.
                s.WriteDownScore();                                 // as the defeat menu writes it
                // The language is set before the title screen is built, so the rows use it.
                TranslationHandler.getInstance().SetLanguage(language);
            });

            // Two downs from SinglePlayer reach Leaderboards.
            string screen = Play("down*2; attack");
            // Nine placeholder rows plus the one written score make the ten rows.
            Assert.Equal(9, Regex.Matches(screen, "text: AAA\n").Count);
            // The ship name, colored, must be followed directly by the score line.
            Assert.Contains($"text: <color=#2AC0D7>{ship}</color>\ntext: 5500\n", screen);

            Assert.Contains("item Leaderboards (selected)", Play("back"));
        }

        [Fact]
        public void SettingsChangedInThePanelAreSavedOnClose()
        {
            Start();
            // The settings panel replaces the main menu, so no Continue item is shown.
            Assert.DoesNotContain("item Continue", Play("down*3; attack"));
            Assert.Contains("text: Sound settings", Play("attack; attack; down; right; down; attack; down; left"));
            string screen = Play("back; down; attack; left; down; attack; down; attack");
            Assert.Contains("text: 1600x900", screen);
            Assert.Contains("toggle Fullscreen: off (selected)", screen);
            screen = Play("back; down; attack; left; down; right; down; attack");
            Assert.Contains("text: Screen shake: 65%", screen);
            Assert.Contains("text: Dialog time: Long", screen);
            // Each back returns to the panel's list, where the next tab is opened and its values
            // changed.
            screen = Play("back; down; attack; attack; down*3; attack; down*2; left");
            Assert.Contains("text: Player 2 vibration: 90%", screen);
            Assert.Contains("item Settings (selected)", Play("back; back"));
            MusicHandler music = MusicHandler.currentHandler;
            // Closing the panel applies the sound settings: everything is muted and the music is
            // at 0.05.
            Assert.True(music.musicSource.mute);
            Assert.Equal(0.05f, music.musicSource.volume, 3);
            Assert.All(music.soundSources, s => Assert.True(s.mute));

            // A restart with fresh: false reads the settings back, which shows that closing the
            // panel saved them.
            Program.Restart(fresh: false);
            Settings saved = Session.getInstance().settings;
            Assert.False(saved.soundOn);
            Assert.False(saved.musicOn);
            Assert.Equal(0.35f, saved.soundVolume, 3);
            Assert.Equal(0.05f, saved.musicVolume, 3);
            Assert.Equal((1600, 900, false), (saved.screenW, saved.screenH, saved.isFullscreen));
            // The shake amount is rounded to two places before it is compared.
            Assert.Equal((0.65f, (short)2, false), ((float)Math.Round(saved.screenshakeAmount, 2), saved.dialogueDuration, saved.playTutorial));
            Assert.Equal(new[] { false, false }, saved.controlAcceleration);
            // Index 1 holds player 2's vibration.
            Assert.Equal(0.9f, saved.vibrationAmount[1], 3);
        }

        [Fact]
        public void TheLanguageChangesToRussianAndBack()
        {
            Start();

            // The language switch leaves the title screen showing.
            Assert.Contains("scene: TitleScreen", Play("down*3; attack; down*5; attack"));
            // After the switch, the difficulty description appears in Russian.
            Assert.Contains("text: Лёгкий режим: вы наносите больше урона.", Play("attack"));
            // The second pass reaches the language item with four downs instead of five.
            Play("back; down*3; attack; down*4; attack");

            Assert.Contains("text: Easy mode: you deal more damage.", Play("attack"));
        }

        [Fact]
        public void AFullResetRunsOnlyAfterBothQuestionsAreAnsweredYes()
        {
            // Setting the part count to 0 makes the reset's effect visible.
            Session session = Start(s => s.partsToUnlockShip[3] = 0);

            Assert.Contains("text: Reset all game data?", Play("down*3; attack; down*6; attack"));
            Assert.Contains("text: Really reset? This cannot be undone.", Play("attack"));
            // After the first yes, nothing has been reset yet.
            Assert.Equal(0, session.partsToUnlockShip[3]);
            string screen = Play("attack");

            // The second yes restores the count to its maximum and returns to the main menu.
            Assert.Equal(Session.MAX_PARTS_TO_UNLOCK_SHIP[3], session.partsToUnlockShip[3]);
            Assert.Contains("item SinglePlayer (selected)", screen);
            Assert.DoesNotContain("Really reset?", screen);
        }

        [Fact]
        public void TheRecordingsWindowListsTheConversationsOfAnUnlockedAlly()
        {
            Start(s =>
            {
                TwoAlliesRescued(s);
                // Progress is set in both directions between the player and the priest, which the
                // recordings list needs for the first conversation.
                s.allyProgress[(int)AType.PLAYER][(int)AType.ALLIGATOR_PRIEST] = 1;
                s.allyProgress[(int)AType.ALLIGATOR_PRIEST][(int)AType.PLAYER] = 1;
            });

            // The recordings item sits three rows below in the ally menu.
            Assert.Contains("text: Choose an ally to see the recordings.", Play("attack*3; down*3; attack"));
            string screen = Play("right; attack");
            Assert.Contains("Robo:Good to have you with us.", screen);
            Assert.Contains("item Relation1 (selected)", screen);
            // Right moves to the next relation level, which has no conversations.
            Assert.Contains("No conversations yet. Talk more.", Play("right"));

            Assert.Contains("text: Choose your first ally", Play("back; back"));
            TranslationHandler.getInstance().SetLanguage("ru");
            // After the language switch, the same line appears in Russian.
            Assert.Contains("Робо:Хорошо, что ты с нами.", Play("down*3; attack; right; attack"));
        }

        [Fact]
        public void ExitSavesAndEndsTheProgram()
        {
            Start();
            // The save is looked for in Application.persistentDataPath under the name session.sav.
            string save = System.IO.Path.Combine(Application.persistentDataPath, "session.sav");
            // Four downs reach Exit.
            Play("down*4");

            // Run returns false because pressing Exit ends the program.
            Assert.False(Host.Commands.Run("press Attack", TextWriter.Null));
            Assert.True(File.Exists(save));
        }
    }
}
