using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class UiTests
    {
        static void Run(string command) => Host.Commands.Run(command, TextWriter.Null);

        static T Ui<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            return go.AddComponent<T>();
        }

        /// <summary>The music and sound player and its clips, as the scenes hold them.</summary>
        static MusicHandler Audio()
        {
            var go = new GameObject("Audio");
            var handler = go.AddComponent<MusicHandler>();
            handler.musicSource = go.AddComponent<AudioSource>();
            handler.soundSources = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
            var holder = new GameObject("MusicHolder").AddComponent<MusicHolder>();
            holder.buttonConfirm = new AudioClip();
            holder.buttonCancel = new AudioClip();
            return handler;
        }

        /// <summary>A gamepad menu on that object whose buttons, its children, call the given handlers.</summary>
        static GamepadMenu Menu(GameObject go, params UnityAction[] clicks)
        {
            var menu = go.AddComponent<GamepadMenu>();
            menu.selector = Ui<Selector>(go.name + "Cursor");
            menu.selectionIndicator = (RectTransform)menu.selector.transform;
            menu.buttons = clicks.Select(click =>
            {
                var button = Ui<Button>(go.name + "Button");
                button.transform.SetParent(go.transform, false);
                button.onClick.AddListener(click);
                return (Selectable)button;
            }).ToArray();
            return menu;
        }

        [Fact]
        public void MusicAndSoundFollowTheSettings()
        {
            PlayerLoop.Reset();
            Session session = Session.getInstance();
            session.settings.musicOn = true;
            session.settings.soundOn = true;
            MusicHandler audio = null;
            SettingsPanel settings = null;
            PlayerLoop.Build(() =>
            {
                audio = Audio();
                settings = new GameObject("Settings").AddComponent<SettingsPanel>();
                settings.musicSlider = Ui<Slider>("MusicVolume");
                settings.musicSlider.onValueChanged.AddListener(v => settings.ChangeMusicVolume());
            });
            PlayerLoop.RunFrame();
            audio.PlayMusic(new AudioClip(), 1f, true);

            settings.musicSlider.value = 0.5f;
            settings.ToggleMusic();
            settings.ToggleSound();
            var shot = new AudioClip();
            audio.PlayAudio(shot);

            Assert.Equal(0.5f, audio.musicSource.volume);
            Assert.True(audio.musicSource.mute);
            Assert.All(audio.soundSources, s => Assert.True(s.mute));
            Assert.DoesNotContain(audio.soundSources, s => s.clip == shot);
        }

        static DefeatMenu Defeat()
        {
            var menu = new GameObject("Defeat").AddComponent<DefeatMenu>();
            menu.bossPortrait = Ui<Image>("Boss");
            menu.progressBar = Ui<Image>("Progress");
            menu.scoreText = Ui<Text>("Score");
            var buttons = new GameObject("DefeatButtons");
            buttons.transform.SetParent(menu.transform, false);
            Menu(buttons, menu.Retry, menu.BackToTitle);
            menu.gameObject.SetActive(false);
            return menu;
        }

        [Fact]
        public void DefeatWritesTheScoreOnTheLeaderboardAndRetryStartsTheRunOver()
        {
            PlayerLoop.Reset();
            Session session = Session.getInstance();
            session.PrepareForGame(1, 0, false, false);
            session.difficultyMode = Session.DIFFICULTY_MODE.NORMAL;
            session.levelNum = 1;
            session.currentScore = 12345;
            DefeatMenu menu = null;
            PlayerLoop.Build(() => { Audio(); menu = Defeat(); });
            Time.timeScale = 0f;

            menu.Show(false, new Sprite("boss1", 10f, 10f), 0.4f);
            Assert.Contains(session.leaderboard.records, r => r.score == 12345);
            Assert.Equal("Score: 12345", menu.scoreText.text);
            Run("wait 0.1");
            Run("press Attack");

            Assert.Equal(0ul, session.currentScore);
            Assert.Equal(0, session.levelNum);
        }

        [Fact]
        public void ConversationLinesCloseOnAttackOrAfterTheDialogueDuration()
        {
            PlayerLoop.Reset();
            Session.getInstance().settings.dialogueDuration = 0;
            DialogBox box = null;
            PlayerLoop.Build(() =>
            {
                box = Ui<DialogBox>("Dialog");
                box.portrait = Ui<Image>("Portrait");
                box.headerText = Ui<Text>("Header");
                box.dialogText = Ui<Text>("Line");
                box.portraits = new[] { new Sprite("robo_normal", 10f, 10f), new Sprite("robo_dead", 10f, 10f) };
            });
            int closed = 0;
            box.Show("robo_normal", "robo_name", "tutorial_start_1",
                () => box.Show("robo_dead", "robo_name", "robo_death_1", () => closed++, true));
            Run("wait 0.1");

            Run("press Attack");
            Assert.Equal("Systems failing...", box.dialogText.text);
            Assert.Equal("robo_dead", box.portrait.sprite.name);
            Run("wait 1.5");
            Assert.Equal(0, closed);
            Run("wait 0.6");

            Assert.Equal(1, closed);
            Assert.False(box.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
