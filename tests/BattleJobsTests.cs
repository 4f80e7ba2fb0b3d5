using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The battle's jobs, played as typed commands and stick moves would play them.</summary>
    public class BattleJobsTests
    {
        [Fact]
        public void TutorialWalksThroughItsStepsAndLoadsTheFirstLevel()
        {
            Battle.Start(tutorial: true);
            Battle.SkipDialogs();
            Assert.Contains("text: Move with WASD/Arrow keys", Battle.Screen());

            Battle.Run("axis \"Move Horizontal\" 1 1.5");       // three coins in a row
            Battle.SkipDialogs();
            Assert.True(Battle.Session.currentScore > 8);
            Battle.FlyTo(-200f, 0f);
            Battle.Hunt(30f, () => Battle.Session.currentScore >= 24);
            Battle.SkipDialogs();

            Assert.Single(Battle.Manager.allies[0].Skip(1));   // the drone for the formation lesson
            Battle.Run("press \"Formation Change\"");
            Battle.Run("wait 0.3");
            Battle.SkipDialogs();
            Battle.Run("press Special");
            Battle.Run("wait 0.1");
            Battle.SkipDialogs();

            Assert.Single(Battle.Find("TutorialEnd"));
            Battle.FlyTo(0f, 0f);
            Battle.Run("press Pickup");
            Battle.Run("wait 0.1");
            Battle.SkipDialogs();
            Battle.Run("wait 2.5");

            Assert.False(Battle.Session.settings.playTutorial);
            Assert.Equal("BattleScene", SceneManager.GetActiveScene().name);
            Assert.IsType<SpaceLevel1Manager>(Battle.Manager.activeLevel);
        }
    

        [Fact]
        public void FirstLevelRunsItsWavesRescuesThePriestWithItsConversationAndWarnsOfTheBoss()
        {
            Battle.Start(difficulty: Session.DIFFICULTY_MODE.EASY);
            var level = Assert.IsType<SpaceLevel1Manager>(Battle.Manager.activeLevel);
            Assert.Equal(level.levelWaveAmount, level.wavesLeft);   // easy mode adds no wave
            Battle.Run("wait 1");
            Battle.Run("press Attack");                            // the intro skipped
            Assert.Contains("text: Objective: rescue someone.", Battle.Screen());
            Battle.SkipDialogs();

            Battle.Hunt(60f, () => Battle.Find("Rescue_priest").Length > 0, "Transport");
            Assert.Equal(level.levelWaveAmount / 2, level.wavesLeft);
            Battle.Run("wait 3");                                  // the pickup comes to the middle
            Battle.FlyTo(0f, 0f);
            Battle.Run("press Pickup");
            Assert.True(Battle.Session.isAllyUnlocked(AllyDescriptor.AType.ALLIGATOR_PRIEST));
            Battle.Hunt(30f, () => Battle.Manager.showingDialogs);
            Assert.Contains("text: You rescued me.", Battle.Screen());

            Battle.SkipDialogs();
            Battle.Hunt(60f, () => level.bossSpawned);
            string screen = Battle.Screen();
            Assert.Contains("text: WARNING", screen);
            Assert.Contains("text: Warning: boss approaching!", screen);
            Assert.Equal(0, level.wavesLeft);
        }
    }
}
